/*
 * Declares a string-keyed property store with string and bool accessors, plus an asynchronous Save
 * kept separate from the setters.
 */
using System.Threading.Tasks;

namespace EvteFen.Services.Interfaces
{
    /// <summary>
    /// Interface for using properties service
    /// </summary>
    public interface IPropertiesService
    {
        string GetProperty(string property);

        bool GetPropertyBool(string property, bool defaultValue = false);

        bool SetProperty(string property, string value);

        bool SetPropertyBool(string property, bool value);

        bool RemoveProperty(string property);

        Task Save();
    }
}
