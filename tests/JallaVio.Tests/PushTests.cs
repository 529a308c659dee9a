/*
 * Gives notifications to a logged-in subscriber's phone and checks what follows. The "notify"
 * command acts as if the app is open, so a dialog asks before the game opens. The "open" command
 * acts as if the notification was tapped in the tray, so the game opens at once. The topic list is
 * read from the push plugin inside the phone's own load context.
 */
using System;
using System.Threading.Tasks;
using Xunit;

namespace JallaVio.Tests
{
    /// <summary>
    /// Push notifications handed to the phone by the device (received while the app is open, or
    /// opened from the tray) on the live tab of a subscriber, and the topics the app subscribes to.
    /// </summary>
    public class PushTests
    {
        /// <summary>
        /// The screen text puts a dialog's title, lines and buttons on separate lines, joined by
        /// the platform's newline.
        /// </summary>
        static readonly string NL = Environment.NewLine;

        /// <summary>The topics the phone's push plugin is subscribed to.</summary>
        static string[] Topics(PhoneHost phone)
        {
            // The plugin is loaded again in the phone's load context, so its Current must be read
            // through PhoneHost.Static to get the phone's instance.
            var push = phone.Static("Plugin.FirebasePushNotification", "Plugin.FirebasePushNotification.CrossFirebasePushNotification", "get_Current");
            return (string[])push.GetType().GetProperty("SubscribedTopics").GetValue(push);
        }

        [Fact]
        public async Task A_received_notification_shows_its_title_and_body_and_opens_its_game_only_when_confirmed()
        {
            using var backend = new Backend();
            var email = await Accounts.Confirmed(backend);
            using var phone = Accounts.Subscriber();
            Accounts.LogIn(phone, email);
            // The same notification is sent twice: the first is closed, and the second is
            // confirmed with "Show statistics".
            const string notification = "notify title=Goal! body=\"Stonegate Rovers score\" matchId=7102 category=7102";

            var screen = phone.Do(notification);
            Assert.Contains("-- dialog: New LiveTip --" + NL + "Goal!" + NL + "Stonegate Rovers score" + NL + "<Close> <Show statistics>", screen);
            // Closing the dialog leaves the live list in place.
            Assert.Contains("== LiveOverviewPage", phone.Do("tap Close"));

            phone.Do(notification);
            screen = phone.Do("tap Show statistics");
            Assert.Contains("== GameDetailPage", screen);
            Assert.Contains("Stonegate Park", screen);
        }

        [Fact]
        public async Task An_opened_notification_goes_straight_to_its_game_but_not_twice_in_a_row()
        {
            using var backend = new Backend();
            var email = await Accounts.Confirmed(backend);
            using var phone = Accounts.Subscriber();
            Accounts.LogIn(phone, email);

            // A notification opened from the tray goes straight to the game's detail page without
            // a dialog.
            var screen = phone.Do("open title=Goal! body=\"Cindermill scores\" matchId=7201");
            Assert.Contains("== GameDetailPage", screen);
            Assert.Contains("Cindermill Works Ground", screen);
            Assert.DoesNotContain("-- dialog", screen);

            // A second open of the same match adds no page, so one "back" reaches the live list;
            // after that, the same match opens again.
            phone.Do("open matchId=7201");
            Assert.Contains("== LiveOverviewPage", phone.Do("back"));
            Assert.Contains("Cindermill Works Ground", phone.Do("open matchId=7201"));
        }

        [Fact]
        public async Task A_subscriber_is_subscribed_to_the_topic_of_the_app_language_only()
        {
            using var backend = new Backend();
            var email = await Accounts.Confirmed(backend);
            using var phone = Accounts.Subscriber();
            Accounts.LogIn(phone, email);
            Assert.Contains("/topics/en", Topics(phone));

            phone.Do("tap SettingsIconBlack.png");
            // Changing the language swaps the language topic: "/topics/it" is added and
            // "/topics/en" removed.
            phone.Do("pick SelectedLanguage Italiano");

            Assert.Contains("/topics/it", Topics(phone));
            Assert.DoesNotContain("/topics/en", Topics(phone));
        }
    }
}
