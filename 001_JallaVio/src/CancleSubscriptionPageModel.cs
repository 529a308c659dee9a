/*
 * Drives the subscription-cancellation page. Each time the page appears, it logs a screen view and
 * fills SubProductDescription and SubProductText with translated texts chosen by the runtime
 * platform, iOS or Android. SwitchStoreCommand assigns the same platform texts again and then
 * opens AppService.StoreUrl through the Xamarin.Essentials launcher. The properties raise change
 * notifications, so bound views update whichever of the two paths assigns them.
 */
using System;
using System.Threading.Tasks;
using JallaVio.Model;
using JallaVio.Model.REST;
using System.Net.Http;
using JallaVio.Services;
using Xamarin.Forms;
using Xamarin.Essentials;
using JallaVio.Model.REST.Config;

namespace JallaVio
{
    public class CancleSubscriptionPageModel : BasePageModel
    {
        private readonly RestConfig restConfig = new RestConfig();

        /// <summary>
        /// All five services pass straight to the base page model; this class adds no construction
        /// logic of its own.
        /// </summary>
        public CancleSubscriptionPageModel(
            Interfaces.IFavoritService favoritService,
            Services.IBillingService billingService,
            Interfaces.IRESTService restService,
            Interfaces.ILastGoalStatsService lastGoalStatsService,
            Interfaces.IMinuteStatsService minuteStatsService) : base(favoritService, billingService, restService, lastGoalStatsService, minuteStatsService)
        {
        }

        public override void Init(object initData)
        {
            base.Init(initData);
        }

        #region Public Properties
        string subProductTitle;
        public string SubProductTitle
        {
            get => subProductTitle;
            // Every assignment raises PropertyChanged, even when the value is unchanged, so bound
            // views refresh each time either path sets the text.
            set { subProductTitle = value; RaisePropertyChanged(nameof(SubProductTitle)); }
        }

        string subProductText;
        public string SubProductText
        {
            get => subProductText;
            set { subProductText = value; RaisePropertyChanged(nameof(SubProductText)); }
        }

        string subProductDescription;
        public string SubProductDescription
        {
            get => subProductDescription;
            set { subProductDescription = value; RaisePropertyChanged(nameof(SubProductDescription)); }
        }

        bool showAppStoreButton;
        public bool ShowAppStoreButton
        {
            get => showAppStoreButton;
            set { showAppStoreButton = value; RaisePropertyChanged(nameof(ShowAppStoreButton)); }
        }

        public Command SwitchStoreCommand
        {
            // The getter builds a new Command on every read, so each binding that queries the
            // property gets its own instance; the command keeps no state between runs.
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        // On any platform other than iOS or Android, neither branch runs, so the
                        // texts stay as they were and no store is opened.
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            SubProductDescription = TranslationTables.Translate("CancleSubscriptionDescriptoniOS");
                            SubProductText = TranslationTables.Translate("CancleSubscriptionTextiOS");
                            // The texts are assigned before awaiting the launch, so the page
                            // already shows the platform instructions while the store opens.
                            await Xamarin.Essentials.Launcher.OpenAsync(AppService.StoreUrl);
                        }
                        else if (Device.RuntimePlatform == Device.Android)
                        {
                            SubProductDescription = TranslationTables.Translate("CancleSubscriptionDescriptonAndroid");
                            SubProductText = TranslationTables.Translate("CancleSubscriptionTextAndroid");
                            await Xamarin.Essentials.Launcher.OpenAsync(AppService.StoreUrl);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The report runs on a thread-pool task that is not awaited, so the
                        // handler finishes without waiting for it; the message also goes to the
                        // console.
                        Task.Run(() => { AnalyticsService.Report(ex); });
                        Console.WriteLine("Error navigation to settings page: " + ex.Message);
                    }
                });
            }
        }
        #endregion

        #region Private Methods
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // The screen view is sent on every appearance, not once per instance.
            SendEventScreeView("CancleSubscriptionPage");

            // Setting the texts here means the page shows them before any tap on the command; on
            // other platforms the properties keep their earlier values, which are null if nothing
            // assigned them.
            if (Device.RuntimePlatform == Device.iOS)
            {
                SubProductDescription = TranslationTables.Translate("CancleSubscriptionDescriptoniOS");
                SubProductText = TranslationTables.Translate("CancleSubscriptionTextiOS");
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                SubProductDescription = TranslationTables.Translate("CancleSubscriptionDescriptonAndroid");
                SubProductText = TranslationTables.Translate("CancleSubscriptionTextAndroid");
            }
        }
        #endregion
    }

}
