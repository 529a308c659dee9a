using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace JallaVio.Tests
{
    /// <summary>
    /// Starts the app on the device stand-in as `dotnet run --project stubs/Device` does, each
    /// phone in its own load context so that every start begins with fresh process state.
    /// </summary>
    sealed class PhoneHost : IDisposable
    {
        sealed class PhoneContext : AssemblyLoadContext
        {
            readonly string folder;

            public PhoneContext(string folder) : base("phone") { this.folder = folder; }

            protected override Assembly Load(AssemblyName name)
            {
                var path = Path.Combine(folder, name.Name + ".dll");
                return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }

        readonly PhoneContext context;
        readonly object phone;

        public string DataFolder { get; }

        public PhoneHost(string dataFolder = null, string language = "en-US")
        {
            DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "jallavio-phone-" + Guid.NewGuid().ToString("N"));
            var folder = Path.GetDirectoryName(typeof(PhoneHost).Assembly.Location);
            context = new PhoneContext(folder);
            var type = context.LoadFromAssemblyPath(Path.Combine(folder, "Device.dll")).GetType("Phone.Phone");
            phone = type.GetMethod("Start").Invoke(null, new object[] { DataFolder, language });
        }

        object Call(string method, params object[] args) => phone.GetType().GetMethod(method).Invoke(phone, args);

        public string Screen() => (string)Call("Screen");

        public string Do(string command) => (string)Call("Do", command);

        /// <summary>Calls a static member of a type inside the phone, e.g. to set up the store.</summary>
        public object Static(string assembly, string type, string method, params object[] args)
            => context.LoadFromAssemblyName(new AssemblyName(assembly)).GetType(type).GetMethod(method).Invoke(null, args);

        /// <summary>A value of an enum type inside the phone, e.g. to pass to <see cref="Static"/>.</summary>
        public object Enum(string assembly, string type, string name)
            => System.Enum.Parse(context.LoadFromAssemblyName(new AssemblyName(assembly)).GetType(type), name);

        public void Dispose() => Call("Quit");
    }
}
