/*
 * Drives the app through PhoneHost's text commands (tap, type, back) and checks the screen text
 * each command returns, with a Backend process per test whose log supplies the mailed codes. Every
 * test starts its own Backend and takes a new address from Accounts.NewEmail. Where a test only
 * needs to log in, Accounts.Confirmed first makes a finished account over REST. A second PhoneHost
 * opened on a disposed one's DataFolder acts as a restart of the app.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EvteFen.Model.Json;
using EvteFen.Services;
using JallaVio.Model.REST;
using JallaVio.Services;
using Xunit;

namespace JallaVio.Tests
{
    /// <summary>
    /// The account jobs on the device stand-in against the backend stand-in: register, confirm
    /// the mailed code, log in, reset a forgotten password.
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// The first tap opens the registration form from the login screen and the last one submits
        /// it; the text returned is the screen after submitting, which may be a dialog or the next
        /// page.
        /// </summary>
        static string Register(PhoneHost phone, string email, string password)
        {
            phone.Do("tap Register");
            phone.Do("type E-mail " + email);
            phone.Do("type Password " + password);
            phone.Do("type Repeat password " + password);
            return phone.Do("tap Register");
        }

        [Fact]
        public void Registration_lists_the_faults_of_the_form_then_asks_for_the_mailed_code()
        {
            using var backend = new Backend();
            using var phone = new PhoneHost();
            var email = Accounts.NewEmail();

            // "abc" has 3 characters, so the form is refused for its length; OK closes the dialog
            // before the fields are edited again.
            var screen = Register(phone, email, "abc");
            Assert.Contains("The password needs at least 6 characters", screen);
            phone.Do("tap OK");
            // Only the repeat field changes, so the two passwords now differ.
            phone.Do("type Repeat password abd");
            Assert.Contains("The passwords do not match.", phone.Do("tap Register"));
            phone.Do("tap OK");
            phone.Do("type Password Secret1");
            phone.Do("type Repeat password Secret1");

            // With both fields at Secret1 the form passes and the app moves to the code page; the
            // backend log then holds a register mail whose code is six upper-case letters or
            // digits.
            Assert.Contains("== CodePage", phone.Do("tap Register"));
            Assert.Matches("^[A-Z0-9]{6}$", backend.MailedCode(email, "register"));
        }

        [Fact]
        public void The_code_page_refuses_a_wrong_code_resends_and_confirms_the_mailed_one_also_after_a_restart()
        {
            using var backend = new Backend();
            var email = Accounts.NewEmail();
            string data;
            using (var phone = new PhoneHost())
            {
                Register(phone, email, "Secret1");
                // Only the data folder is kept; the phone itself is disposed when the block ends.
                data = phone.DataFolder;
            }
            // A new PhoneHost on the same folder is a restart, and it opens on the code page, so
            // the pending confirmation was stored.
            using var again = new PhoneHost(data);
            Assert.Contains("== CodePage", again.Screen());

            // Five characters, refused by the app for their length.
            again.Do("type Code 12345");
            Assert.Contains("Please enter the 6-character code.", again.Do("tap Confirm"));
            again.Do("tap OK");
            var first = backend.MailedCode(email, "register");
            // A six-character code that differs from the mailed one (a mailed AAAAAA gives
            // BBBBBB), so the refusal cannot come from a lucky match.
            again.Do("type Code " + (first == "AAAAAA" ? "BBBBBB" : "AAAAAA"));
            Assert.Contains("The code is unknown", again.Do("tap Confirm"));
            again.Do("tap OK");
            Assert.Contains("We have sent you a new code by e-mail.", again.Do("tap Send code again"));
            again.Do("tap OK");
            // MailedCode returns the last matching mail, so after the resend this is the new code,
            // which must differ from the first.
            var second = backend.MailedCode(email, "register");
            Assert.NotEqual(first, second);

            // Lower-case input still confirms the upper-case code, so the code is compared without
            // regard to case.
            again.Do("type Code " + second.ToLowerInvariant());
            var screen = again.Do("tap Confirm");
            Assert.Contains("== SetupPage", screen);
            // After confirming, the setup page shows with its Log in button disabled.
            Assert.Contains("<Log in> disabled", screen);
        }

        [Fact]
        public async Task Login_refuses_a_wrong_password_and_shows_the_purchase_page_to_a_user_without_premium()
        {
            using var backend = new Backend();
            var email = Accounts.NewEmail();
            // The account is made over REST before the phone starts, as another device would.
            await Accounts.Confirmed(backend, email);
            using var phone = new PhoneHost();
            // Brings up the first page, the login form, before anything is typed.
            phone.Screen();

            phone.Do("type E-mail " + email);
            phone.Do("type Password Wrong1");
            Assert.Contains("Incorrect e-mail or password.", phone.Do("tap Log in"));
            phone.Do("tap OK");
            // The password is not kept in the phone's storage.
            Assert.DoesNotContain("Wrong1", File.ReadAllText(Directory.GetFiles(phone.DataFolder, "PropertyStore.forms", SearchOption.AllDirectories).Single()));
            phone.Do("type Password Secret1");
            var screen = phone.Do("tap Log in");

            // An account without premium on the server lands on the purchase page, which lists the
            // monthly offer with its price.
            Assert.Contains("== PurchasePage", screen);
            Assert.Contains("<1 month Premium - 4,99 €>", screen);
            // The store stand-in refuses the purchase; the page stays.
            Assert.Contains("== PurchasePage", phone.Do("tap 1 month Premium"));
        }

        [Fact]
        public async Task A_forgotten_password_is_reset_with_the_mailed_code_and_only_the_new_one_works()
        {
            using var backend = new Backend();
            var email = Accounts.NewEmail();
            await Accounts.Confirmed(backend, email);
            using var phone = new PhoneHost();
            phone.Screen();

            // Send code mails a reset code, which MailedCode finds under the kind reset.
            phone.Do("tap Forgot password?");
            phone.Do("type E-mail " + email);
            Assert.Contains("We have sent you a code to reset your password", phone.Do("tap Send code"));
            phone.Do("tap OK");
            phone.Do("type Code " + backend.MailedCode(email, "reset"));
            phone.Do("type New password Better2");
            phone.Do("type Repeat password Better2");
            Assert.Contains("Your password has been changed.", phone.Do("tap Change password"));
            phone.Do("tap OK");

            // After OK the app is back on the login form, where the old password must now fail and
            // the new one pass.
            phone.Do("type E-mail " + email);
            phone.Do("type Password Secret1");
            Assert.Contains("Incorrect e-mail or password.", phone.Do("tap Log in"));
            phone.Do("tap OK");
            phone.Do("type Password Better2");
            Assert.Contains("== PurchasePage", phone.Do("tap Log in"));
        }

        [Fact]
        public async Task The_server_refusals_are_shown_in_the_language_of_the_app()
        {
            using var backend = new Backend();
            var email = Accounts.NewEmail();
            await Accounts.Confirmed(backend, email);
            // The app runs in German, so the labels typed into and the refusals from the server
            // are German.
            using var phone = new PhoneHost(language: "de-DE");
            phone.Screen();

            phone.Do("tap Registrieren");
            phone.Do("type E-Mail " + email);
            phone.Do("type Passwort Secret1");
            phone.Do("type Passwort wiederholen Secret1");
            // The address was already confirmed by Accounts.Confirmed, so registering it again is
            // refused.
            Assert.Contains("Diese E-Mail-Adresse ist bereits registriert.", phone.Do("tap Registrieren"));
            phone.Do("tap OK");
            // Leaves the registration form for the login form.
            phone.Do("back");

            phone.Do("tap Passwort vergessen?");
            // Prefixing nobody gives an address the backend has never seen.
            phone.Do("type E-Mail nobody" + email);
            Assert.Contains("Diese E-Mail-Adresse ist uns nicht bekannt.", phone.Do("tap Code anfordern"));
        }
    }
}
