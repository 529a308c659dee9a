using System;
using System.Threading.Tasks;
using EvteFen.Model.Json;
using EvteFen.Services;
using JallaVio.Model.REST;
using JallaVio.Model.REST.Config;
using JallaVio.Services;
using Xunit;

namespace JallaVio.Tests
{
    /// <summary>Accounts on the backend stand-in, and a phone logged in with one.</summary>
    static class Accounts
    {
        public static string NewEmail() => "user" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";

        /// <summary>A registered and confirmed account, as another phone would have made it.</summary>
        public static async Task<string> Confirmed(Backend backend, string email = null, string password = "Secret1")
        {
            FormsPlatform.Ensure();
            email ??= NewEmail();
            var properties = new PropertiesService();
            var rest = new RESTService(new RemoteRepository(properties), new LoginService(properties));
            AppService.Userstate = AppService.UserStates.NoRegistration;
            var registered = await rest.PostRegister(new RegistrationModel { Email = email, Password = password, ConfirmPassword = password, lng = "en" });
            Assert.Equal("M02", registered.Code);
            AppService.UserId = registered.Id;
            Assert.Equal("M03", (await rest.GetConfirmMail(backend.MailedCode(email, "register"))).Code);
            return email;
        }

        /// <summary>The phone with the store subscription bought, which only a test can do.</summary>
        public static PhoneHost Subscriber(string dataFolder = null)
        {
            var phone = new PhoneHost(dataFolder);
            phone.Static("Plugin.InAppBilling", "Plugin.InAppBilling.InAppBillingImplementation", "AddPurchase",
                new RestConfig().AboNameAndroid, phone.Enum("Plugin.InAppBilling", "Plugin.InAppBilling.ItemType", "Subscription"));
            return phone;
        }

        /// <summary>
        /// Logs in on the login form, leaves the purchase page that a user without server premium
        /// gets once, and closes the backend's infobox.
        /// </summary>
        public static string LogIn(PhoneHost phone, string email, string password = "Secret1")
        {
            phone.Do("type E-mail " + email);
            phone.Do("type Password " + password);
            var screen = phone.Do("tap Log in");
            if (screen.Contains("== PurchasePage"))
                screen = phone.Do("back");
            return screen.Contains("-- dialog") ? phone.Do("tap OK") : screen;
        }
    }
}
