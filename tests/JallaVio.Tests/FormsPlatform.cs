using System;
using System.Linq;
using System.Threading;
using Android.App;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace JallaVio.Tests
{
    /// <summary>
    /// The phone's Xamarin.Forms platform for tests of services that need it (properties,
    /// alerts, texts), set up once in this process with an application that shows an empty page.
    /// </summary>
    static class FormsPlatform
    {
        static readonly Lazy<bool> Started = new(() =>
        {
            Looper.PrepareMainLooper();
            Looper.MainLooper.Send(_ =>
            {
                Xamarin.Forms.Forms.Init(new Activity(), null);
                new Application { MainPage = new ContentPage { IsPlatformEnabled = true } };
                // The texts in the language of this machine, as the app loads them at its start.
                FreshMvvm.FreshIOC.Container.Register<JallaVio.Interfaces.IDatabase, JallaVio.Services.RealmDatabaseService>();
                TranslationTables.InitStaticValues();
            }, null);
            return true;
        });

        public static void Ensure() => _ = Started.Value;

        /// <summary>Waits for the app to show a dialog, and answers it with the button.</summary>
        public static string Answer(string button)
        {
            for (int i = 0; i < 200; i++)
            {
                PhoneDialog dialog = null;
                Looper.MainLooper.Send(_ => dialog = Platform.Dialogs.LastOrDefault(), null);
                if (dialog != null)
                {
                    Looper.MainLooper.Send(_ => dialog.Choose(button), null);
                    return dialog.Message;
                }
                Thread.Sleep(50);
            }
            throw new InvalidOperationException("No dialog was shown");
        }
    }
}
