using System.Collections.Generic;

namespace JallaVio.Interfaces
{
    /// <summary>
    /// Helper interface for the firebase analytics
    /// </summary>
	public interface IEventTracker
    {
        /// <summary>
        /// Overloads send an event with no parameters, one named parameter, or a parameter map.
        /// </summary>
        void SendEvent(string eventId);
        void SendEvent(string eventId, string paramName, string value);
        void SendEvent(string eventId, IDictionary<string, string> parameters);
    }
}
