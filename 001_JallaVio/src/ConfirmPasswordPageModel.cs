/*
 * Collects a six-character activation code and a new password entered twice, checks them, and
 * submits them. Setting Code updates the register button through SetRegisterButtinActiveStatus,
 * and RegisterCommand runs RegisterHandler. RegisterHandler first calls loginService to load or
 * generate the device UUID. It then gathers every validation error into one alert and posts only
 * when there are none. A response that is ok with code "M10" is announced and leads to the setup
 * page; any other outcome shows a translated error.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using JallaVio.Interfaces;
using JallaVio.Model;
using JallaVio.Services;
using EvteFen.Services.Interfaces;
using Xamarin.Forms;

namespace JallaVio
{
    public class ConfirmPasswordPageModel : BasePageModel
    {
        public InfoboxMessageModel infobox { get; set; } = new InfoboxMessageModel();
        public ICommand RegisterCommand { get; private set; }

        public ICommand GoBackCommand { get; private set; }

        public ICommand OpenSettingsCommand { get; private set; }

        /// <summary>
        /// Every assignment reruns the register-button check, so the button follows the typed code.
        /// The getter starts as "" rather than null, because the backing property defaults to "".
        /// </summary>
        public string Code
        {
            get { return Code_; }
            set
            {
                Code_ = value;
                SetRegisterButtinActiveStatus(Code_);
            }
        }

        public string Password { get; set; }

        public string ConfirmPassword { get; set; }

        public ButtonActiveStatusModel registerButtonActiveStatus { get; set; } = new ButtonActiveStatusModel();

        private string Code_ { get; set; } = "";

        public ConfirmPasswordPageModel(IFavoritService favoritService, IBillingService billingService,
            IRESTService restService, ILastGoalStatsService lastGoalStatsService,
            IMinuteStatsService minuteStatsService, ILoginService loginService) : base(favoritService, billingService,
            restService, lastGoalStatsService, minuteStatsService)
        {
            this.loginService = loginService;
            RegisterCommand = new Command(async () => await RegisterHandler());
            GoBackCommand = new Command(async () => await GoBackHandler());
            OpenSettingsCommand = new Command(async () => await OpenSettingsHandler());
            infobox.InfoboxVisible = true;
            infobox.InfoboxMessage = "Info";
        }

        private async Task RegisterHandler()
        {
            var message = "";

            await loginService.LoadOrGeneradeDeviceUuid();

            // Messages are appended rather than replaced, so all mistakes appear in one alert. For
            // example, an empty code plus unequal passwords gives two lines. Here the length is
            // taken untrimmed.
            if (string.IsNullOrWhiteSpace(Code) || Code.Length != 6)
                message += TranslationTables.Translate("ActivationCodeErrord") + "\n";

            if (string.IsNullOrWhiteSpace(Password))
                message += TranslationTables.Translate("RegistrationErrorPassword") + "\n";


            if (string.IsNullOrWhiteSpace(ConfirmPassword))
                message += TranslationTables.Translate("RegistrationErrorPasswordConfirm") + "\n";

            // Two null passwords compare equal and add no line here. The two emptiness checks
            // above already report them.
            if (Password != ConfirmPassword)
                message += TranslationTables.Translate("RegistrationErrorPasswordNoEqual") + "\n";

            if (!string.IsNullOrWhiteSpace(message))
            {
                await UserDialogs.Instance.AlertAsync(message,
                    TranslationTables.Translate("ErrorMessageTitle"));
                return;
            }
            else
            {
                UserDialogs.Instance.ShowLoading("Loading...");
                // The code is sent lowercased, so a code typed in capitals gives the same value.
                var resp = await qc.PostConfirmPassword(
                    new Model.REST.Login.ConfirmPasswordRequestModel()
                    {
                        Hash = Code.ToLower(),
                        Password = Password,
                        ConfirmPassword = ConfirmPassword
                    });
                UserDialogs.Instance.HideLoading();
                // Only this exact combination counts as success. resp.Code doubles as the
                // translation key for the message shown.
                if (resp != null && resp.Ok && resp.Code == "M10")
                {
                    await UserDialogs.Instance.AlertAsync(TranslationTables.Translate(resp.Code),
                        "Info");
                    await CoreMethods.PushPageModel<SetupPageModel>(true);
                }
                else
                {
                    // With no response, "ErrorMessageTitle" is used as both the message key and
                    // the title key.
                    await UserDialogs.Instance.AlertAsync(TranslationTables.Translate(resp?.Code ?? "ErrorMessageTitle"),
                        TranslationTables.Translate("ErrorMessageTitle"));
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
                await CoreMethods.PushPageModel<SettingsPageModel>();
            }
            catch (Exception ex)
            {
                Task.Run(() => AnalyticsService.Report(ex));
                Console.WriteLine("Error navigation to settings page: " + ex.Message);
            }
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            SendEventScreeView("ConfirmPasswordPage");
        }

        public async void SetRegisterButtinActiveStatus(string code)
        {
            // The code check below always sets IsEnabled, overwriting whatever this check
            // decided.
            if (string.IsNullOrEmpty(code) || string.IsNullOrWhiteSpace(code) || code.Length <= 3)
                registerButtonActiveStatus.IsEnabled = false;

            // A null code makes the ?. chain null, which is not 6, so the button is disabled.
            // "123456" and "123456 " enable it, while "12345" does not. "123456 " still fails the
            // untrimmed length check in RegisterHandler.
            if (code?.Trim().Length == 6)
                registerButtonActiveStatus.IsEnabled = true;
            else
                registerButtonActiveStatus.IsEnabled = false;
        }
    }
}
