/*
 * Reports the name of the device's UI culture and makes the current thread format numbers and
 * dates by that same culture.
 */
using System.Globalization;
using System.Threading;
using JallaVio.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(JallaVio.Droid.Service.LocaleDroid))]

namespace JallaVio.Droid.Service
{
    /// <summary>
    /// The language the user chose for the device.
    /// </summary>
    public class LocaleDroid : ILocale
    {
        public string GetCurrent() => CultureInfo.CurrentUICulture.Name;

        public void SetLocale()
        {
            var culture = CultureInfo.CurrentUICulture;
            // Only formatting follows the UI language here; CurrentUICulture itself is left as it
            // was.
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}
