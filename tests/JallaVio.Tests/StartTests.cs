/*
 * Checks the first screen, where the login button stays disabled until the e-mail is valid, and
 * that the language found on the first start is stored and kept.
 */
using Xunit;

namespace JallaVio.Tests
{
    public class StartTests
    {
        [Fact]
        public void The_app_starts_on_the_login_form_whose_button_waits_for_a_valid_email()
        {
            using var phone = new PhoneHost();
            var screen = phone.Screen();
            Assert.Contains("== SetupPage", screen);
            Assert.Contains("[Password: ]", screen);
            Assert.Contains("<Log in> disabled", screen);

            // An address without a dot in the domain, or with a space, leaves the button disabled.
            Assert.Contains("<Log in> disabled", phone.Do("type E-mail someone@example"));
            Assert.DoesNotContain("<Log in> disabled", phone.Do("type E-mail someone@example.com"));
            Assert.Contains("<Log in> disabled", phone.Do("type E-mail some one@example.com"));
        }

        [Fact]
        public void The_language_found_on_the_first_start_is_kept_at_the_next_start()
        {
            string data;
            using (var first = new PhoneHost(language: "de-DE"))
            {
                Assert.Contains("<Anmelden>", first.Screen());
                data = first.DataFolder;
            }
            // The restart asks for en-US, but the German found on the first start is kept from the
            // data folder.
            using var second = new PhoneHost(data, "en-US");
            Assert.Contains("<Anmelden>", second.Screen());
        }
    }
}
