/*
 * Runs on a plain PhoneHost rather than Accounts.Subscriber, so login for the confirmed user ends
 * on the SubscriptionPage. Both store actions end in a failure message, and the store button opens
 * the Play Store account page.
 */
using System.Threading.Tasks;
using Xunit;

namespace JallaVio.Tests
{
    /// <summary>
    /// The store subscription for a user the store stand-in knows as unpaid: subscribing and
    /// restoring end in the store's refusal; cancelling leads to the store.
    /// </summary>
    public class SubscriptionTests
    {
        [Fact]
        public async Task Subscribing_and_restoring_show_the_stores_refusal()
        {
            using var backend = new Backend();
            var email = await Accounts.Confirmed(backend);
            using var phone = new PhoneHost();
            Assert.Contains("== SubscriptionPage", Accounts.LogIn(phone, email));

            // The button's label carries the price; tapping it ends in "Payment failed".
            var payment = phone.Do("tap Subscribe for 4,99 €");
            Assert.Contains("Payment failed", payment);
            Assert.Contains("opened: https://play.google.com/store/account", phone.Do("tap Go to store"));

            // Restore purchases is reached on the Upcoming tab. After it fails, the Restore
            // purchases button is no longer shown.
            phone.Do("tab Upcoming");
            var restore = phone.Do("tap Restore purchases");
            Assert.Contains("Restore failed", restore);
            Assert.DoesNotContain("<Restore purchases>", restore);
        }

        [Fact]
        public async Task The_cancel_page_explains_the_store_and_opens_it()
        {
            using var backend = new Backend();
            var email = await Accounts.Confirmed(backend);
            using var phone = new PhoneHost();
            Accounts.LogIn(phone, email);

            // The plain SettingsIcon.png is the settings icon on this page, not the black one on
            // the login page.
            phone.Do("tap SettingsIcon.png");
            var cancel = phone.Do("tap Cancel subscription");
            Assert.Contains("== CancleSubscriptionPage", cancel);
            Assert.Contains("You can cancel your subscription in the store at any time.", cancel);
            Assert.Contains("opened: https://play.google.com/store/account", phone.Do("tap Go to store"));
        }
    }
}
