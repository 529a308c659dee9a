/*
 * A launcher activity shown with the splash theme that fills shared AppService settings, then
 * hands off to MainActivity and closes itself. OnCreate reads Client_Id2 from the manifest
 * meta-data and uses a fixed fallback when the key is absent. It then sets the version, build and
 * store values, makes this activity the current one for the CurrentActivity plugin, and starts
 * cached image rendering. Next it starts MainActivity with this intent's extras and finishes.
 */
using Android.App;
using Android.Content;
using Android.OS;
using JallaVio.Services;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace JallaVio.Droid
{
    [Activity(Label = "1x2LiveTip", Icon = "@drawable/icon", Theme = "@style/MainTheme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Activity
    {
        internal static readonly string CHANNEL_ID = "my_notification_channel";
        internal static readonly int NOTIFICATION_ID = 100;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            
            var appInfo = PackageManager.GetApplicationInfo(PackageName, Android.Content.PM.PackageInfoFlags.MetaData);
            Bundle metadata = appInfo.MetaData; 

            if (metadata.ContainsKey("Client_Id2"))
            {
                AppService.Client_Id2 = metadata.GetString("Client_Id2");
            }
            else
            {
                AppService.Client_Id2 = "00000000-0000-0000-0000-000000000000";
            }
            AppService.AppVersion = "2.7.8";
            AppService.BuildNumber = "90";
            AppService.StoreUrl = "https://play.google.com/store/account";

            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = this;

            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);
            
            // NoHistory plus Finish keeps the splash screen out of the back stack. Pressing back
            // from the main screen therefore does not return here. The main activity gets this
            // intent's extras (a tapped notification's data).
            SimulateStartup();
            Finish();

            // Prevents flicker between activities
            OverridePendingTransition(0, 0);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // A second hand-off runs on a task started here, so OnCreate and OnResume can each
            // start MainActivity.
            Task start = new Task(() => { SimulateStartup(); });
            start.Start();
        }

        void SimulateStartup()
        {
            Intent startactivity = new Intent(this, typeof(MainActivity));
            // PutExtras is skipped when the launching intent carried no extras.
            if (Intent.Extras != null)
            {
                startactivity.PutExtras(Intent.Extras);
            }
            StartActivity(startactivity);
        }

       
    }
}
