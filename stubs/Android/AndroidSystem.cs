// Stand-in for the Android system: it reads the head's manifest, starts its launcher activity on
// the main looper and runs the activities' lifecycle.
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public static class AndroidSystem
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public static string PackageName { get; private set; }
        public static Bundle MetaData { get; } = new Bundle();
        public static Activity CurrentActivity { get; private set; }

        /// <summary>
        /// Installs the head (its assembly and manifest) and starts the activity marked as
        /// main launcher.
        /// </summary>
        public static void Boot(Assembly head, string manifestPath)
        {
            var manifest = XDocument.Load(manifestPath).Root;
            PackageName = (string)manifest.Attribute("package");
            var application = manifest.Element("application");
            foreach (var data in application?.Elements("meta-data") ?? Enumerable.Empty<XElement>())
                MetaData.PutString((string)data.Attribute(AndroidNs + "name"), (string)data.Attribute(AndroidNs + "value"));

            var launcher = head.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("The head has no activity with MainLauncher = true");
            Looper.PrepareMainLooper();
            StartActivity(new Intent(null, launcher));
        }

        internal static void StartActivity(Intent intent) => Looper.MainLooper.Post(_ => Launch(intent), null);

        static void Launch(Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.Create();
            // An activity that finishes in OnCreate is never started or resumed.
            if (activity.IsFinishing)
                return;
            CurrentActivity?.Pause();
            CurrentActivity = activity;
            activity.Start();
            activity.Resume();
        }

        /// <summary>The user leaves the app: the current activity is paused, then the looper ends.</summary>
        public static void Shutdown()
        {
            Looper.MainLooper.Send(_ => CurrentActivity?.Pause(), null);
            Looper.MainLooper.Quit();
        }
    }
}
