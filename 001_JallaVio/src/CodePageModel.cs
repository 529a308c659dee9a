/*
 * Handles a page where the user enters a six-character activation code. SendCommand validates the
 * code, sends it upper-cased through qc.GetConfirmMail and, on an Ok reply with code M03, records
 * the RegisterConfirmed state through the login service before pushing SetupPageModel.
 * ReSendCommand calls qc.PostResendRegister and treats code M02 as success. Both show a loading
 * overlay around the remote call and an alert for any other reply, while the other commands pop
 * this page or push the settings page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using JallaVio.Services;
using EvteFen.Services.Interfaces;
using Xamarin.Forms;
using JallaVio.Model;
using Xamarin.Essentials;
using AlraRel.Models;

namespace JallaVio
{
    public class CodePageModel : BasePageModel
    {
        public string ActivationCode { get; set; }
        public InfoboxMessageModel infobox { get; set; } = new InfoboxMessageModel();

        public CodePageModel(
            Interfaces.IFavoritService favoritService,
            Services.IBillingService billingService,
            Interfaces.IRESTService restService,
            Interfaces.ILastGoalStatsService lastGoalStatsService,
            Interfaces.IMinuteStatsService minuteStatsService,
            ILoginService loginService) : base(favoritService, billingService, restService, lastGoalStatsService, minuteStatsService)
        {
            // Held for SendHandler, which updates the user state once a code is confirmed.
            this.loginService = loginService;

            // init commands
            SendCommand = new Command(async () => await SendHandler());
            // The commands are created once here and exposed through the get-only properties
            // below; each starts its async handler without the caller waiting for it to finish.
            ReSendCommand = new Command(async () => await ReSendHandler());

            GoBackCommand = new Command(async () => await GoBackHandler());
            OpenSettingsCommand = new Command(async () => { await OpenSettingsHandler(); });

            // The infobox starts visible with the text "Info" on every new instance.
            infobox.InfoboxVisible = true;
            infobox.InfoboxMessage = "Info";
        }

        #region Private and Protected Methods

        private async Task SendHandler()
        {
            var ErrorString = "";

            SendEvent("ConfrimCodeHandler", "GameType", "Confirm");

            // A code passes only if it is not null or all whitespace and has exactly six
            // characters. For example, "ab12cd" passes, while "ab12c" or six spaces fail.
            if (String.IsNullOrWhiteSpace(ActivationCode) || ActivationCode.Length != 6)
            {
                ErrorString += TranslationTables.Translate("ActivationCodeErrord") + "\n";
            }

            // Errors collect in one string, one line each, so more checks can add lines; any text
            // at all shows the alert and sends nothing.
            if (!String.IsNullOrWhiteSpace(ErrorString))
            {
                await UserDialogs.Instance.AlertAsync(ErrorString, TranslationTables.Translate("ErrorMessageTitle"));
                return;
            }
            else
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Loading...");
                // Upper-casing means "ab12cd" and "AB12CD" produce the same request.
                var result = await qc.GetConfirmMail(ActivationCode.ToUpper());
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();

                // Both Ok and code M03 are required; an Ok reply with any other code still ends in
                // the alert showing result.Message.
                if (result.Ok && result.Code == "M03")
                {
                    // The confirmed state is stored with result.Id before navigating, so the setup
                    // page opens only after the update has been awaited.
                    await loginService.UpdateUserState(AppService.UserStates.RegisterConfirmed, result.Id);
                    
                    await CoreMethods.PushPageModel<SetupPageModel>();
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(result.Message, TranslationTables.Translate("CodeMessageTitle"));
                    return;
                }
            }
        }

        private async Task ReSendHandler()
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Loading...");
            SendEvent("ReSendHandler", "GameType", "ReSend");
            CheckStatusModel result = await qc.PostResendRegister();
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();

            // Only an Ok reply with code M02 counts as a resend. Its alert shows the translated
            // resend text, while every other reply shows the server's message.
            if (result.Ok && result.Code == "M02")
            {
                await UserDialogs.Instance.AlertAsync(TranslationTables.Translate("CodePageResendText"), TranslationTables.Translate("CodePageTitle"));
                return;
            }
            else
            {
                await UserDialogs.Instance.AlertAsync(result.Message, TranslationTables.Translate("CodeMessageTitle"));
                return;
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
                // Navigation failures are reported and written to the console instead of leaving
                // the command.
                await CoreMethods.PushPageModel<SettingsPageModel>(null, false, true);
            }
            catch (Exception ex)
            {
                Task.Run(() => { AnalyticsService.Report(ex); });
                Console.WriteLine("Error navigation to settings page: " + ex.Message);
            }
        }

        #endregion

        #region Protected Methods
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // The screen view is logged on each appearance of the page.
            SendEventScreeView("CodePage");
        }
        #endregion

        #region Commands

        public ICommand SendCommand { get; private set; }

        public ICommand ReSendCommand { get; private set; }

        public ICommand GoBackCommand { get; private set; }

        public ICommand OpenSettingsCommand { get; private set; }

        #endregion
    }

}
