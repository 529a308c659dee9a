/*
 * Runs the registration screen for a new account. Each assignment to UserName re-runs an email
 * check that enables or disables the register button. RegisterHandler validates the form and
 * gathers every problem into one translated alert. Only when nothing is wrong does it post a
 * RegistrationModel through qc.PostRegister and act on the returned status. The device UUID is
 * loaded before the request is built, because the request carries AppService.DeviceUuid as its
 * DeviceToken.
 */
using Acr.UserDialogs;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using JallaVio.Model;
using Xamarin.Forms;
using JallaVio.Interfaces;
using JallaVio.Services;
using JallaVio.Helper;
using EvteFen.Model.Json;
using System;
using Xamarin.Essentials;
using System.Net.Http.Headers;
using System.Net.Http;
using Newtonsoft.Json;
using EvteFen.Services.Interfaces;

namespace JallaVio
{
    public class RegisterPageModel : BasePageModel
    {
        public ICommand RegisterCommand { get; private set; }
        public ICommand GoBackCommand { get; private set; }
        public ICommand OpenSettingsCommand { get; private set; }
        /// <summary>
        /// The constructor makes the infobox visible with the text "Info".
        /// </summary>
        public InfoboxMessageModel infobox { get; set; } = new InfoboxMessageModel();
        private string UserName_ { get; set; }
        public string UserName { get
            {
                return UserName_;
            }
            set
            {
                // Store first, so the button check sees the new value.
                // SetRegisterButtinActiveStatus is async void, so the button state can change
                // after this setter has returned.
                UserName_ = value;
                SetRegisterButtinActiveStatus(UserName_);
            }
        }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        private readonly ILoginService loginService;
        public ButtonActiveStatusModel registerButtonActiveStatus { get; set; } = new ButtonActiveStatusModel();

        public RegisterPageModel(IFavoritService favoritService, JallaVio.Services.IBillingService billingService, IRESTService restService, ILastGoalStatsService lastGoalStatsService, IMinuteStatsService minuteStatsService, ILoginService loginService) : base(favoritService, billingService, restService, lastGoalStatsService, minuteStatsService)
        {
            // Each command runs its handler without awaiting it, so Execute returns before the
            // handler finishes.
            RegisterCommand = new Command(async () => await RegisterHandler());
            GoBackCommand = new Command(async () => await GoBackHandler());
            OpenSettingsCommand = new Command(async () => await OpenSettingsHandler());
            infobox.InfoboxVisible = true;
            infobox.InfoboxMessage = "Info";
            this.loginService = loginService;
        }

        private async Task RegisterHandler()
        {
            // The event is sent before any validation, so every tap is recorded, including taps
            // that are rejected.
            SendEvent("RegisterHandler", "ClickHandler", "RegisterSubmit");
            // If the helper rejects the email, the method returns with no alert, and none of the
            // checks below run.
            if(await Helper.ValidateEmail.IsValidEmail(UserName) == false)
            {
                return;
            }
            string title = TranslationTables.Translate("RegistrationMessageTitle");
            string message = "";
            // This is awaited before the request is built, because the request reads
            // AppService.DeviceUuid for its DeviceToken.
            await loginService.LoadOrGeneradeDeviceUuid();

            // None of these checks return early; each failing rule adds one translated line. For
            // example, Password "Abc123" with an empty ConfirmPassword adds both the confirm-empty
            // line and the not-equal line.
            if (string.IsNullOrWhiteSpace(UserName))
            {
                message += TranslationTables.Translate("RegistrationErrorEmail") + "\n";
            }

            if (string.IsNullOrWhiteSpace(Password))
            {
                message += TranslationTables.Translate("RegistrationErrorPassword") + "\n";
            }

            if (string.IsNullOrWhiteSpace(ConfirmPassword))
            {
                message += TranslationTables.Translate("RegistrationErrorPasswordConfirm") + "\n";
            }

            // A password needs an uppercase letter, a lowercase letter, a digit and at least 6
            // characters. "abc123" fails because it has no uppercase letter; "Abc123" passes. A
            // null password adds this line as well as the empty-password line.
            if (Password == null || Password.Any(char.IsUpper) == false || Password.Any(char.IsLower) == false || Password.Any(char.IsDigit) == false || Password.Length < 6)
            {
                message += TranslationTables.Translate("checkPasswordRegistration") +"\n";
            }

            if (Password != ConfirmPassword)
            {
                message += TranslationTables.Translate("RegistrationErrorPasswordNoEqual") + "\n";
            }

            // This is a second, separate email validator, applied after the helper at the top has
            // already accepted the address.
            if (EvteFen.Tools.RegexUtilities.IsValidEmail(UserName) == false)
            {
                message += TranslationTables.Translate("RegistrationErrorEmailNotOK") + "\n";
            }

            if (string.IsNullOrWhiteSpace(message) == false)
            {
                await UserDialogs.Instance.AlertAsync(message, title);
            }
            else
            {
                UserDialogs.Instance.ShowLoading("Loading...");
                // The email is lowercased before it is sent; the password fields are sent as
                // entered.
                AlraRel.Models.CheckStatusModel checkStatus = await qc.PostRegister(new RegistrationModel
                {
                    Email = UserName.ToLower(),
                    Password = Password,
                    ConfirmPassword = ConfirmPassword,
                    DeviceToken = AppService.DeviceUuid,
                    lng = App.GetLanguageSetting()
                });
                UserDialogs.Instance.HideLoading();
                // Success requires a non-null status with Ok set and Code "M02". The user state is
                // recorded with the returned Id before the code page is pushed.
                if (checkStatus != null && checkStatus.Ok && checkStatus.Code == "M02")
                {
                    await loginService.UpdateUserState(AppService.UserStates.Registered, checkStatus.Id);
                    await CoreMethods.PushPageModel<CodePageModel>(true);
                }
                else if (checkStatus == null)
                {
                    await UserDialogs.Instance.AlertAsync(TranslationTables.Translate("TimeoutErrorHeadline"), TranslationTables.Translate("RegistrationMessageTitle"));
                }
                else
                {
                    // Any other code is itself used as the translation key for the alert text.
                    await UserDialogs.Instance.AlertAsync(TranslationTables.Translate(checkStatus.Code), TranslationTables.Translate("RegistrationMessageTitle"));
                }
            }
        }

        private async Task GoBackHandler()
        {
            await CoreMethods.PopPageModel(false, true);
        }

        private async Task OpenSettingsHandler()
        {
            try
            {
                await CoreMethods.PushPageModel<SettingsPageModel>(null, false, true);
            }
            catch (Exception ex)
            {
                // The report runs on a task that is not awaited, so a failed navigation only logs
                // and never reaches the command.
                Task.Run(() => AnalyticsService.Report(ex));
                Console.WriteLine("Error navigation to settings page: " + ex.Message);
            }
        }
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            SendEventScreeView("RegisterPage");
        }

        /// <summary>
        /// The final state always comes from IsValidEmail: the short-input branch sets false first,
        /// and the validity check then overwrites it.
        /// </summary>
        public async void SetRegisterButtinActiveStatus(string email)
        {
            if (string.IsNullOrEmpty(email) || string.IsNullOrWhiteSpace(email) || email.Length <= 3)
            {
                registerButtonActiveStatus.IsEnabled = false;
            }
            if (await Helper.ValidateEmail.IsValidEmail(email))
            {
                registerButtonActiveStatus.IsEnabled = true;
            }
            else
            {
                registerButtonActiveStatus.IsEnabled = false;
            }
        }
    }
}
