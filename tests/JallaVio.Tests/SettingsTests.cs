/*
 * Covers the settings reached from the login page's settings icon. Phone runs check that a
 * language or theme is rebuilt at once and kept when the app restarts on the same data folder.
 * They also check the web pages on the backend and the ten info pages. One in-process test sets
 * SettingsPageModel's switches directly and reads the push plugin's topics and the Realm store.
 */
using JallaVio.Services;
using Plugin.FirebasePushNotification;
using Xunit;

namespace JallaVio.Tests
{
    /// <summary>
    /// The settings page and the pages it opens, reached from the login page's settings icon.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>The phone in English, once the login page is shown, with the settings opened from it.</summary>
        static PhoneHost OpenSettings()
        {
            var phone = new PhoneHost(language: "en-US");
            phone.Screen();
            phone.Do("tap SettingsIconBlack.png");
            return phone;
        }

        [Fact]
        public void A_language_chosen_in_the_settings_rebuilds_the_app_in_it_and_stays_after_a_restart()
        {
            string data;
            using (var first = OpenSettings())
            {
                // Picking Deutsch rebuilds the login page in German at once, so the button reads
                // "Anmelden".
                Assert.Contains("<Anmelden>", first.Do("pick SelectedLanguage Deutsch"));
                data = first.DataFolder;
            }
            // The restart asks for en-US, but the app stays German, so the stored choice wins over
            // the device language.
            using var second = new PhoneHost(data, "en-US");
            Assert.Contains("<Anmelden>", second.Screen());
        }

        [Fact]
        public void The_light_theme_chosen_in_the_settings_recolours_the_app_and_stays_after_a_restart()
        {
            string data;
            using (var first = new PhoneHost(language: "en-US"))
            {
                // The default theme draws the Register button white on black; the light theme
                // draws it black on #F1F1F1.
                Assert.Contains("<Register> (#FFFFFF on #000000)", first.Screen());
                first.Do("tap SettingsIconBlack.png");
                Assert.Contains("<Register> (#000000 on #F1F1F1)", first.Do("pick SelectedTheme Light"));
                data = first.DataFolder;
            }
            using var second = new PhoneHost(data, "en-US");
            Assert.Contains("<Register> (#000000 on #F1F1F1)", second.Screen());
        }

        /// <summary>
        /// On the phone only a logged-in user sees these switches, and a login without premium
        /// leads on to pages not built yet, so the switches are set on the page model here.
        /// </summary>
        [Fact]
        public void The_notification_switches_subscribe_and_unsubscribe_their_topics()
        {
            // The page model needs the Forms platform and the container registration that Ensure
            // provides.
            FormsPlatform.Ensure();
            // The purchase state is process-wide and other tests change it, so it is fixed here
            // whatever ran before.
            AppService.PurchaseSate = AppService.PurchaseStates.Light;
            var settings = new SettingsPageModel(new RealmDatabaseService(), null, null, null, null, null);
            var push = CrossFirebasePushNotification.Current;

            // Each switch subscribes its own topic when turned on and unsubscribes it when turned
            // off.
            settings.SwitchLiveTipIO = true;
            settings.SwitchLiveTipNIO = false;
            Assert.Contains("/topics/livetipio", push.SubscribedTopics);
            Assert.DoesNotContain("/topics/livetipnio", push.SubscribedTopics);

            settings.SwitchLiveTipIO = false;
            settings.SwitchLiveTipNIO = true;
            Assert.DoesNotContain("/topics/livetipio", push.SubscribedTopics);
            Assert.Contains("/topics/livetipnio", push.SubscribedTopics);
            // A switch's value is saved in the store under the switch's name as the text "FALSE"
            // or the like.
            Assert.Equal("FALSE", new RealmDatabaseService().ReadDBValue("SwitchLiveTipIO"));

            // The topic is subscribed by hand so that turning the switch off has a subscription to
            // remove.
            push.Subscribe("/topics/livetip");
            settings.SwitchLiveTip = false;
            Assert.DoesNotContain("/topics/livetip", push.SubscribedTopics);
        }

        [Fact]
        public void Imprint_privacy_and_terms_show_their_addresses_on_the_backend()
        {
            using var backend = new Backend();
            using var phone = OpenSettings();

            // Each page opens a web view at the backend address followed by its path: imprint,
            // privacy or terms.
            Assert.Contains("[web " + backend.Url + "imprint]", phone.Do("tap Imprint"));
            phone.Do("back");
            Assert.Contains("[web " + backend.Url + "privacy]", phone.Do("tap Privacy policy"));
            phone.Do("back");
            Assert.Contains("[web " + backend.Url + "terms]", phone.Do("tap Terms of use"));
        }

        [Fact]
        public void The_info_pages_step_on_with_next_and_close_with_skip_or_done()
        {
            using var phone = OpenSettings();

            // The guide has ten pages. Skip closes it from any page and returns to the settings.
            Assert.Contains("(1/10)", phone.Do("tap How it works"));
            Assert.Contains("(2/10)", phone.Do("tap Next"));
            Assert.Contains("== SettingsPage", phone.Do("tap Skip"));

            phone.Do("tap How it works");
            string screen = null;
            // Nine taps on Next lead from page 1 to page 10, where Next is gone and Done closes
            // the guide.
            for (int i = 0; i < 9; i++)
                screen = phone.Do("tap Next");
            Assert.Contains("(10/10)", screen);
            Assert.DoesNotContain("<Next>", screen);
            Assert.Contains("== SettingsPage", phone.Do("tap Done"));
        }
    }
}
