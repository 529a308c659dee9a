/*
 * Runs the forgot-password page: the entered email enables the send button once it validates, and
 * sending posts a reset request with the lower-cased email and the app language. A reply with Ok
 * and code "M05" is shown as an info alert and leads to the password confirmation page. Any other
 * reply shows its translated code, and no reply at all shows the translated "F08" text.
 */
using JallaVio.Interfaces;
using JallaVio.Model;
using JallaVio.Model.REST.Login;
using JallaVio.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace JallaVio
{
    public class ForgotPasswordPageModel : BasePageModel
    {
        public InfoboxMessageModel infobox { get; set; } = new InfoboxMessageModel();
        /// <summary>
        /// Bound enable state of the send button, kept in step with UserName by
        /// SetForgotPasswordButtinActiveStatus.
        /// </summary>
        public ButtonActiveStatusModel forgotPasswordButtonActiveStatus { get; set; } = new ButtonActiveStatusModel();

        public ICommand SendCommand { get; private set; }
        public ICommand GoBackCommand { get; private set; }
        public ICommand OpenSettingsCommand { get; private set; }



        string UserName_ { get; set; }

        /// <summary>
        /// Every assignment, so each edit of the bound entry, re-runs the button check.
        /// </summary>
        public string UserName
        {
            get
            {
                return UserName_;
            }
            set
            {
                UserName_ = value;
                SetForgotPasswordButtinActiveStatus(UserName_);
            }
        }

        public ForgotPasswordPageModel(IFavoritService favoritService, IBillingService billingService, IRESTService restService, ILastGoalStatsService lastGoalStatsService,IMinuteStatsService minuteStatsService) : base(favoritService, billingService, restService, lastGoalStatsService, minuteStatsService)
        {
            // The commands are created once here and only forward to the handlers below.
            SendCommand = new Command(async () =>
            {
                await SendHandler();
            });

            GoBackCommand = new Command(async () =>
            {
                await GoBackHandler();
            });

            OpenSettingsCommand = new Command(async () =>
            {
                await OpenSettingsHandler();
            });

            infobox.InfoboxVisible = true;
            infobox.InfoboxMessage = "Info";
        }

        async Task SendHandler()
        {
            SendEvent("ResetPasswordHandler", "GameType", "ResetPassword");

            // An invalid address returns without a message and without sending a request.
            if (!await Helper.ValidateEmail.IsValidEmail(UserName))
            {
                return;
            }
            else
            {
                UserDialogs.Instance.ShowLoading("Loading...");
                // The email is lower-cased before posting through qc, and the app language setting
                // is sent with it.
                var checkStatusModel = await qc.PostForgotPassword(new ForgotPasswordRequestModel()
                {
                    Email = UserName.ToLower(),
                    lng = App.GetLanguageSetting()
                });
                    
                UserDialogs.Instance.HideLoading();
                // Only Ok together with code M05 counts as success. A reply with Ok but another
                // code is shown like an error, under the registration title.
                if (checkStatusModel != null && checkStatusModel.Ok && checkStatusModel.Code == "M05")
                {
                    await UserDialogs.Instance.AlertAsync(TranslationTables.Translate(checkStatusModel.Code), "Info", null, default);

                    await CoreMethods.PushPageModel<ConfirmPasswordPageModel>(true);
                }
                else if (checkStatusModel != null)
                {

                    await UserDialogs.Instance.AlertAsync(TranslationTables.Translate(checkStatusModel.Code), TranslationTables.Translate("RegistrationMessageTitle"), null, default);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(TranslationTables.Translate("F08"), TranslationTables.Translate("RegistrationMessageTitle"), null, default);
                }
            }
        }

        async Task GoBackHandler()
        {
            await CoreMethods.PopPageModel();
        }

        async Task OpenSettingsHandler()
        {
            try
            {
                await CoreMethods.PushPageModel<SettingsPageModel>(null, false, true);
            }
            catch (Exception ex)
            {
                _ = Task.Run(() => AnalyticsService.Report(ex));
                System.Console.WriteLine("Error navigation to settings page: " + ex.Message);
            }
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            SendEventScreeView("ForgotPasswordPage");
        }
        /// <summary>
        /// This is async void, so the UserName setter does not wait, and the enable state is set
        /// whenever the validation completes. The length check may set false first, but the
        /// IsValidEmail result always decides the final state.
        /// </summary>
        public async void SetForgotPasswordButtinActiveStatus(string email)
        {

            if (string.IsNullOrEmpty(email) || string.IsNullOrWhiteSpace(email) || email.Length <= 3)
            {
                forgotPasswordButtonActiveStatus.IsEnabled = false;
            }

            if (await Helper.ValidateEmail.IsValidEmail(email))
            {
                forgotPasswordButtonActiveStatus.IsEnabled = true;
            }
            else
            {
                forgotPasswordButtonActiveStatus.IsEnabled = false;
            }

        }
    }
}
