// Stand-in for SharpRaven: captured events are written to the log instead of an error service.
using System;
using System.Threading.Tasks;
using SharpRaven.Data;

namespace SharpRaven
{
    public class RavenClient
    {
        public RavenClient(string dsn)
        {
        }

        public Task<string> CaptureAsync(SentryEvent @event)
        {
            var id = Guid.NewGuid().ToString("N");
            Console.Error.WriteLine("[raven " + id + "] " + @event.Message + " " + @event.Exception);
            return Task.FromResult(id);
        }
    }
}

namespace SharpRaven.Data
{
    public class SentryEvent
    {
        public SentryEvent(Exception exception) { Exception = exception; }
        public Exception Exception { get; }
        public string Message { get; set; }
    }
}
