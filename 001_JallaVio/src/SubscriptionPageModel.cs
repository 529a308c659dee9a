/*
 * Drives the subscription screen against the in-app billing service. On each appearance it reads
 * the product for the platform's subscription id, fills the bound texts with the store's localized
 * price and, on Android, checks for an existing purchase to set the button. SubCommand and
 * RestorePurchaseCommand start a purchase or a restore; success sets App.HasInAppPurchase, calls
 * App.InitRegisterForTopic and pops the page, while failures are mapped by CheckPurchaseError onto
 * the error panel. App.InAppBillingMessage is the shared channel: it is cleared on appearance,
 * then read after a failed purchase to choose the error text.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using JallaVio.Helper;
using JallaVio.Interfaces;
using JallaVio.Model;
using JallaVio.Model.REST;
using JallaVio.Model.REST.Config;
using JallaVio.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JallaVio
{
    public class SubscriptionPageModel : BasePageModel
    {
        /// <summary>
        /// Source of the iOS and Android subscription ids used for every store call on this page.
        /// </summary>
        private RestConfig restConfig = new RestConfig();
        private string subProductTitle;
        private string subProductText;
        private string subProductPrice;
        private string subButtonText;
        private string subProductPageHeadline;
        private bool isEnabledSubButton;
        /// <summary>
        /// IsSubPageEnabled and IsErrorPageEnabled are switched as a pair; after CheckPurchaseError
        /// exactly one of them is true.
        /// </summary>
        private bool isSubPageEnabled;
        private bool isErrorPageEnabled;
        private string purchaseErrorHeadline;
        private string purchaseErrorText;

        /// <summary>
        /// Set by CheckPurchaseError: true for payment, invalid-purchase and restore errors, false
        /// for all other cases.
        /// </summary>
        private bool showAppStoreButton;
        /// <summary>
        /// Hex colour text, white while a subscription is active and black otherwise, set in
        /// ViewIsAppearing.
        /// </summary>
        private string subButtonColor;

        public SubscriptionPageModel(
                                                                        IFavoritService favoritService,
                                                                        IBillingService billingService,
                                                                        IRESTService restService,
                                                                        ILastGoalStatsService lastGoalStatsService,
                                                                        IMinuteStatsService minuteStatsService) : base(favoritService,
                                                                                                                       billingService,
                                                                                                                       restService,
                                                                                                                       lastGoalStatsService,
                                                                                                                       minuteStatsService)
        {
        }
        /// <summary>
        /// Takes no action of its own; page data is loaded in ViewIsAppearing, so it is refreshed
        /// on each appearance.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);

        }

        // SubProductTitle
        public string SubProductTitle
        {
            get => subProductTitle;
            // This setter and every setter below raise PropertyChanged with the property's name
            // even when the value is unchanged, so bindings refresh on each assignment.
            set
            {
                subProductTitle = value;
                RaisePropertyChanged("SubProductTitle");
            }

        }

        // SubProductText
        public string SubProductText
        {
            get => subProductText;
            set
            {
                subProductText = value;
                RaisePropertyChanged("SubProductText");
            }

        }

        // SubPrice
        public string SubProductPrice
        {
            get => subProductPrice;
            set
            {
                subProductPrice = value;
                RaisePropertyChanged("SubProductPrice");
            }

        }

        // SubButtonText
        public string SubButtonText
        {
            get => subButtonText;
            set
            {
                subButtonText = value;
                RaisePropertyChanged("SubButtonText");
            }

        }

        // SubProductPageHeadline
        public string SubProductPageHeadline
        {
            get => subProductPageHeadline;
            set
            {
                subProductPageHeadline = value;
                RaisePropertyChanged("SubProductPageHeadline");
            }

        }


        // IsEnabledSubButton
        public bool IsEnabledSubButton
        {
            get => isEnabledSubButton;
            set
            {
                isEnabledSubButton = value;
                RaisePropertyChanged("IsEnabledSubButton");
            }

        }


        // IsSubPageEnabled
        public bool IsSubPageEnabled
        {
            get => isSubPageEnabled;
            set
            {
                isSubPageEnabled = value;
                RaisePropertyChanged("IsSubPageEnabled");
            }

        }

        // IsErrorPageEnabled
        public bool IsErrorPageEnabled
        {
            get => isErrorPageEnabled;
            set
            {
                isErrorPageEnabled = value;
                RaisePropertyChanged("IsErrorPageEnabled");
            }

        }

        // PurchaseErrorHeadline
        public string PurchaseErrorHeadline
        {
            get => purchaseErrorHeadline;
            set
            {
                purchaseErrorHeadline = value;
                RaisePropertyChanged("PurchaseErrorHeadline");
            }

        }

        // PurchaseErrorText
        public string PurchaseErrorText
        {
            get => purchaseErrorText;
            set
            {
                purchaseErrorText = value;
                RaisePropertyChanged("PurchaseErrorText");
            }

        }

        // ShowAppStoreButton
        public bool ShowAppStoreButton
        {
            get => showAppStoreButton;
            set
            {
                showAppStoreButton = value;
                RaisePropertyChanged("ShowAppStoreButton");
            }

        }

        // SubButtonColor
        public string SubButtonColor
        {
            get => subButtonColor;
            set
            {
                subButtonColor = value;
                RaisePropertyChanged("SubButtonColor");
            }

        }



        /// <summary>
        /// Expression-bodied, so each read of SubCommand builds a new Command. The handler sets
        /// App.InitPurchaseDialog, shows the subscription panel and asks the billing service to buy
        /// the platform's subscription. Success pops the page, a failure with a billing message
        /// goes to CheckPurchaseError, and a failure without one gets a platform-specific fallback.
        /// </summary>
        public Command SubCommand => new Command(async () =>
            {
                try
                {
                    UserDialogs.Instance.ShowLoading("Loading...");
                    App.InitPurchaseDialog = true;
                    IsErrorPageEnabled = false;
                    IsSubPageEnabled = true;
                    var purchased = false;
                    // On a platform other than iOS or Android no purchase is started and purchased
                    // stays false, so the branches below run with a false result.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        purchased = await billingService.PurchaseProVersion(restConfig.AboNameIOS, "4711");
                    }
                    else if (Device.RuntimePlatform == Device.Android)
                    {
                        purchased = await billingService.PurchaseProVersion(restConfig.AboNameAndroid, "4711");

                    }

                    // Closed before branching, so every path below, including the alert, runs
                    // without the loading dialog.
                    UserDialogs.Instance.HideLoading();
                    if (purchased)
                    {
                        SendEventPurchase("Purchased");

                        // Success steps run in this order: flag the purchase app-wide, register
                        // for topics, then leave the page.
                        App.HasInAppPurchase = true;
                        App.InitRegisterForTopic();
                        await CoreMethods.PopPageModel();

                    }
                    else if (!purchased && !String.IsNullOrEmpty(App.InAppBillingMessage))
                    {
                        CheckPurchaseError(App.InAppBillingMessage);

                    }
                    else
                    {
                        // No result and no billing message: Android checks whether the
                        // subscription is already owned by restoring it. On success it follows the
                        // same steps as a purchase, and on failure nothing is shown.
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            //  Test on Dublicate purchase Android
                            purchased = await billingService.RestorePurchasedItem(restConfig.AboNameAndroid);
                            if (purchased)
                            {
                                SendEventPurchase("Purchased");

                                App.HasInAppPurchase = true;
                                App.InitRegisterForTopic();
                                await CoreMethods.PopPageModel();
                            }

                        }
                        else
                        {

                            // Other platforms send an analytics event for the missing store state,
                            // clear App.HasInAppPurchase and show the invalid-purchase text in an
                            // alert.
                            SendEventSubscriptionState("AboStatus_NoStateFromStore");
                            App.HasInAppPurchase = false;
                            var sb = new StringBuilder();
                            sb.Append(TranslationTables.Translate("PurchaseInvalidErrorText"));
                            sb.Append(Environment.NewLine);
                            UserDialogs.Instance.Alert(sb.ToString(),
                                                       TranslationTables.Translate("PurchaseInvalidErrorHeadline"),
                                                       "OK");
                        }

                    }
                }
                catch (Exception e)
                {
                    // Any exception in the flow is mapped with whatever billing message is current
                    // (an empty one falls to the default case) and reported in the background; the
                    // loading dialog is closed last.
                    CheckPurchaseError(App.InAppBillingMessage);
                    Task.Run(() => AnalyticsService.Report(e));
                    UserDialogs.Instance.HideLoading();
                }
            });

        /// <summary>
        /// Maps a billing message to the panel state. It starts from the subscription panel and
        /// sends an event named "AboStatus_" plus the message, e.g. "AboStatus_PaymentInvalid".
        /// Each error case then swaps to the error panel with a translated headline and text.
        /// UserCancelled and any unknown, empty or null message keep the subscription panel and
        /// hide the store button.
        /// </summary>
        public void CheckPurchaseError(string InAppBillingMessage)
        {
            IsErrorPageEnabled = false;
            IsSubPageEnabled = true;

            SendEventSubscriptionState("AboStatus_" + InAppBillingMessage);
            // Payment, invalid-purchase and restore errors offer the store button; service and
            // general errors do not.
            switch (InAppBillingMessage)
            {
                case "PaymentNotAllowed":
                case "PaymentInvalid":
                    ShowAppStoreButton = true;
                    IsErrorPageEnabled = true;
                    IsSubPageEnabled = false;
                    PurchaseErrorHeadline = TranslationTables.Translate("PurchasePaymentErrorHeadline");
                    PurchaseErrorText = TranslationTables.Translate("PurchasePaymentErrorText");
                    break;
                case "AppStoreUnavailable":
                case "ServiceUnavailable":
                    ShowAppStoreButton = false;
                    IsErrorPageEnabled = true;
                    IsSubPageEnabled = false;
                    PurchaseErrorHeadline = TranslationTables.Translate("PurchaseServiceErrorHeadline");
                    PurchaseErrorText = TranslationTables.Translate("PurchaseServiceErrorText");
                    break;
                case "PurchaseInvalid":
                    ShowAppStoreButton = true;
                    IsErrorPageEnabled = true;
                    IsSubPageEnabled = false;
                    PurchaseErrorHeadline = TranslationTables.Translate("PurchaseInvalidErrorHeadline");
                    PurchaseErrorText = TranslationTables.Translate("PurchaseInvalidErrorText");
                    break;
                case "GeneralError":
                    ShowAppStoreButton = false;
                    IsErrorPageEnabled = true;
                    IsSubPageEnabled = false;
                    PurchaseErrorHeadline = TranslationTables.Translate("PurchaseGeneralErrorHeadline");
                    PurchaseErrorText = TranslationTables.Translate("PurchaseGeneralErrorText");
                    break;
                // Used by RestorePurchaseCommand when the store has no matching purchase.
                case "RestoreFailed":
                    IsErrorPageEnabled = true;
                    IsSubPageEnabled = false;
                    ShowAppStoreButton = true;
                    PurchaseErrorHeadline = TranslationTables.Translate("PurchaseRestoreErrorHeadline");
                    PurchaseErrorText = TranslationTables.Translate("PurchaseRestoreErrorText");
                    break;
                case "UserCancelled":
                    ShowAppStoreButton = false;
                    IsErrorPageEnabled = false;
                    IsSubPageEnabled = true;
                    break;
                default:
                    ShowAppStoreButton = false;
                    IsErrorPageEnabled = false;
                    IsSubPageEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// Looks for the subscription among the store's purchases; without one the restore error
        /// is shown.
        /// </summary>
        public Command RestorePurchaseCommand => new Command(async () =>
            {
                UserDialogs.Instance.ShowLoading("Loading...");
                // Any platform other than iOS is given the Android subscription id.
                var restored = await billingService.RestorePurchasedItem(Device.RuntimePlatform == Device.iOS ? restConfig.AboNameIOS : restConfig.AboNameAndroid);
                UserDialogs.Instance.HideLoading();
                if (restored)
                {
                    SendEventPurchase("Restored");
                    App.HasInAppPurchase = true;
                    App.InitRegisterForTopic();
                    await CoreMethods.PopPageModel();
                }
                else
                {
                    CheckPurchaseError("RestoreFailed");
                }
            });

        /// <summary>
        /// Each read builds a new Command. Navigation failure is reported in the background and
        /// written to the console, with no message to the user.
        /// </summary>
        public Command OpenSettingsCommand => new Command(async () =>
            {
                try
                {
                    await CoreMethods.PushPageModel<SettingsPageModel>(null, false, true);
                }
                catch (Exception ex)
                {
                    Task.Run(() => AnalyticsService.Report(ex));
                    Console.WriteLine("Error navigation to settings page: " + ex.Message);
                }
            });
        /// <summary>
        /// Opens AppService.StoreUrl through the Xamarin.Essentials launcher; both platform
        /// branches use the same URL, and other platforms open nothing. Errors are reported and
        /// logged.
        /// </summary>
        public Command SwitchStoreCommand => new Command(async () =>
            {
                try
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        await Launcher.OpenAsync(AppService.StoreUrl);
                    }
                    else if (Device.RuntimePlatform == Device.Android)
                    {
                        await Launcher.OpenAsync(AppService.StoreUrl);
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => AnalyticsService.Report(ex));
                    Console.WriteLine("Error navigation to settings page: " + ex.Message);
                }
            });

        /// <summary>
        /// async void override, so the store calls finish after the framework has continued. Each
        /// appearance resets the navigation type and clears App.InAppBillingMessage, so a message
        /// from an earlier attempt cannot steer CheckPurchaseError, and it shows the subscription
        /// panel before loading.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            SendEventScreeView("SubscriptionPage");
            try
            {
                App.CurrentGamePage = App.CurrentPageForTemplateSelectorType.NotSet;
                App.InAppBillingMessage = "";
                IsErrorPageEnabled = false;
                IsSubPageEnabled = true;
                UserDialogs.Instance.ShowLoading("Loading...");
                PurchaseItemModel purchaseItem = null;

                // Translated description with a [[SUBPRICE]] placeholder, filled below with the
                // store price, or with " - " when no product was found.
                var sourceDescription = TranslationTables.Translate("SubPageDescription");

                if (Device.RuntimePlatform == Device.iOS)
                {
                    purchaseItem = await billingService.GetPurchaseProVersionInfo(restConfig.AboNameIOS);
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    purchaseItem = await billingService.GetPurchaseProVersionInfo(restConfig.AboNameAndroid);

                }
                // A null item (no product from the store, or a platform other than iOS or Android)
                // fills only the title and description, leaving headline, price and button as they
                // were.
                if (purchaseItem != null)
                {
                    SubProductTitle = TranslationTables.Translate("SubPageDescriptionHeadline");
                    // A text "Only [[SUBPRICE]] per month" with LocalizedPrice "4,99 €" becomes
                    // "Only 4,99 € per month".
                    SubProductText = sourceDescription.Replace("[[SUBPRICE]]", purchaseItem.LocalizedPrice);
                    SubProductPageHeadline = purchaseItem.Name;
                    SubProductPrice = purchaseItem.LocalizedPrice;
                    bool purchased = false;

                    // iOS does no restore check here, so its button state rests on
                    // App.HasInAppPurchase as already set; Android restores to learn whether the
                    // subscription is owned.
                    if (Device.RuntimePlatform == Device.iOS)
                    {

                    }
                    else if (Device.RuntimePlatform == Device.Android)
                    {
                        purchased = await billingService.RestorePurchasedItem(restConfig.AboNameAndroid);

                    }
                    if (purchased)
                    {
                        App.HasInAppPurchase = true;
                        App.InitRegisterForTopic();
                    }
                    // An owned subscription disables the button and labels it active; otherwise it
                    // is enabled with the buy text. Both labels end with a space and the price,
                    // e.g. active text plus " 4,99 €".
                    if (App.HasInAppPurchase)
                    {
                        SubButtonText = TranslationTables.Translate("SubActiveButtonText") + " " + purchaseItem.LocalizedPrice;
                        IsEnabledSubButton = false;
                        SubButtonColor = "#FFFFFF";

                    }
                    else
                    {
                        SubButtonText = TranslationTables.Translate("SubButtonText") + " " + purchaseItem.LocalizedPrice;
                        IsEnabledSubButton = true;
                        SubButtonColor = "#000000";

                    }
                }
                else
                {
                    SubProductTitle = TranslationTables.Translate("SubPageDescriptionHeadline");
                    SubProductText = sourceDescription.Replace("[[SUBPRICE]]", " - ");
                }
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception r)
            {
                // Failures are reported in the background, mapped with the current billing
                // message, and the loading dialog is closed.
                Task.Run(() => AnalyticsService.Report(r));
                CheckPurchaseError(App.InAppBillingMessage);
                UserDialogs.Instance.HideLoading();
            }

        }



    }


}
