using Android.App;
using Android.OS;
using FreshMvvm;
using JallaVio.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace JallaVio.Droid
{
    [Activity(Label = "JallaVio", Icon = "@drawable/icon", Theme = "@style/MainTheme")]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Forms.Init(this, savedInstanceState);
            // Page models take the store in their constructors; the shared app does not register it.
            FreshIOC.Container.Register<IBillingService, BillingService>().AsSingleton();
            LoadApplication(new App());
        }
    }
}
