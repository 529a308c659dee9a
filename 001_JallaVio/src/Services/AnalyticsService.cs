/*
 * Sends exceptions through one shared Raven client, with an optional context text as the event
 * message. The returned task is the client's send task.
 */
using System;
using System.Threading.Tasks;
using SharpRaven;
using SharpRaven.Data;

namespace JallaVio.Services
{
    /// <summary>
    /// Reports exceptions to the error service.
    /// </summary>
    public static class AnalyticsService
    {
        static readonly RavenClient ravenClient = new RavenClient(string.Empty);

        public static Task Report(Exception ex) => Report(ex, null);

        /// <summary>
        /// The context becomes the event's Message; with the one-argument overload it is null.
        /// </summary>
        public static Task Report(Exception ex, string context) => ravenClient.CaptureAsync(new SentryEvent(ex) { Message = context });
    }
}
