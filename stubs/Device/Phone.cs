// The device stand-in: it boots the head on the phone stand-in, waits until the app is idle and
// carries out the typed commands on the UI thread, as a finger and a keyboard would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Acr.UserDialogs;
using Android.App;
using Android.OS;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Phone
{
    public sealed class Phone
    {
        int openedShown;

        Phone()
        {
        }

        /// <summary>
        /// Boots the phone with its storage in dataDir and the given language, and starts the app.
        /// </summary>
        public static Phone Start(string dataDir, string language = null)
        {
            dataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(dataDir);
            // The app's own folders (Personal, the app's home) lie in the phone's storage.
            Environment.SetEnvironmentVariable("HOME", dataDir);
            if (language != null)
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo(language);

            var head = Assembly.Load(new AssemblyName("JallaVio.Android"));
            AndroidSystem.Boot(head, Path.Combine(Path.GetDirectoryName(head.Location), "AndroidManifest.xml"));
            var phone = new Phone();
            phone.Settle();
            return phone;
        }

        static Looper Ui => Looper.MainLooper;

        /// <summary>Waits until the app is idle (or shows a dialog), at most the given time.</summary>
        void Settle(double maxSeconds = 20)
        {
            var deadline = DateTime.UtcNow.AddSeconds(maxSeconds);
            DateTime? quietSince = null;
            while (DateTime.UtcNow < deadline)
            {
                // An open dialog holds the code that waits for it, so it counts as idle.
                bool quiet = Ui.IsIdle || (Platform.Dialogs.Count > 0 && Ui.IsQuiet);
                if (!quiet)
                    quietSince = null;
                else if (quietSince == null)
                    quietSince = DateTime.UtcNow;
                else if (DateTime.UtcNow - quietSince > TimeSpan.FromMilliseconds(300) && DateTime.UtcNow - Ui.LastWork > TimeSpan.FromMilliseconds(300))
                    return;
                Thread.Sleep(20);
            }
        }

        /// <summary>The screen once the app is idle.</summary>
        public string Screen()
        {
            Settle();
            string text = null;
            Ui.Send(_ =>
            {
                var news = new List<string>();
                if (UserDialogs.Instance is UserDialogsImpl dialogs)
                {
                    if (dialogs.LoadingTitle != null)
                        news.Add("loading: " + dialogs.LoadingTitle);
                    while (dialogs.Toasts.TryDequeue(out var toast))
                        news.Add("toast: " + toast);
                }
                news.AddRange(Platform.Opened.Skip(openedShown).Select(u => "opened: " + u));
                openedShown = Platform.Opened.Count;
                news.AddRange(Platform.ScrolledTo.Select(e => "scrolled to: " + (global::Phone.Screen.NameOf(e) ?? e.GetType().Name)));
                Platform.ScrolledTo.Clear();
                text = global::Phone.Screen.Render(news);
            }, null);
            return text;
        }

        /// <summary>Carries out one command and returns the screen after it.</summary>
        public string Do(string command)
        {
            var words = command.Trim().Split(' ', 2);
            var verb = words[0].ToLowerInvariant();
            var rest = words.Length > 1 ? words[1].Trim() : "";
            string answer = null;
            try
            {
                switch (verb)
                {
                    case "":
                    case "screen":
                        break;
                    case "wait":
                        Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture)));
                        break;
                    case "notify":
                    case "open":
                        var data = Pairs(rest);
                        Ui.Send(_ =>
                        {
                            if (verb == "notify")
                                FirebasePushNotificationManager.RegisterData(data);
                            else
                                FirebasePushNotificationManager.RegisterOpened(data);
                        }, null);
                        break;
                    default:
                        Ui.Send(_ => answer = Input.Run(verb, rest), null);
                        break;
                }
            }
            catch (Exception e)
            {
                answer = (e.InnerException ?? e).Message;
            }
            var screen = Screen();
            return answer == null ? screen : "(" + answer + ")" + Environment.NewLine + screen;
        }

        static Dictionary<string, object> Pairs(string text)
            => Regex.Matches(text, "(\\w[\\w.]*)=(\"[^\"]*\"|\\S+)")
                .ToDictionary(m => m.Groups[1].Value, m => (object)m.Groups[2].Value.Trim('"'));

        /// <summary>The user leaves the app; the phone stops.</summary>
        public void Quit()
        {
            Settle(5);
            AndroidSystem.Shutdown();
        }
    }
}
