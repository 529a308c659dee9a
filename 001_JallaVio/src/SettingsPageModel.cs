/*
 * Backs a settings screen that exposes bound lists, properties and commands for language, theme
 * and three notification toggles, plus navigation to legal, purchase and store pages. Most setters
 * write the choice to the injected database service under a fixed key and then apply it. Language
 * and theme setters rebuild the pages through SplashPage.SetupPages(0), while the toggle setters
 * register or deregister a push topic. The constructor seeds SelectedLanguage from App.Language,
 * and ViewIsAppearing then sets block visibility from the user state and restores the toggles from
 * stored "TRUE"/"FALSE" strings. Because those setters have side effects, restoring a toggle also
 * re-registers its topic and rewrites its stored value.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using JallaVio.Interfaces;
using JallaVio.Model.REST.Config;
using JallaVio.Services;

using FreshMvvm;

using Realms;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using SharpRaven;
using Xamarin.Essentials;

namespace JallaVio
{
    /// <summary>
    /// Page model built with six services; it keeps only the database service itself and hands the
    /// other five to BasePageModel.
    /// </summary>
    public class SettingsPageModel : BasePageModel
    {
        /// <summary>
        /// Settings store holding string values under keys such as AppLanguage, AppTheme and
        /// SwitchLiveTip; setters write through it and ViewIsAppearing reads the toggles back from
        /// it.
        /// </summary>
        private readonly IDatabase databaseService;

        private readonly RestConfig restConfig = new RestConfig();

        #region Command

        /// <summary>
        /// Each read of this property builds a new Command whose action awaits
        /// ImprintWebViewHandler, which catches and reports its own navigation errors.
        /// </summary>
        public Command ImprintCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await ImprintWebViewHandler();
                });
            }
        }

        /// <summary>
        /// Same pattern as ImprintCommand, delegating to PrivacyWebViewHandler.
        /// </summary>
        public Command PrivacyCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await PrivacyWebViewHandler();
                });
            }
        }

        /// <summary>
        /// Same pattern as ImprintCommand, delegating to TermsWebViewHandler.
        /// </summary>
        public Command TermsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await TermsWebViewHandler();
                });
            }
        }

        /// <summary>
        /// Opens the purchase page; a failure in navigation is caught here so it never escapes the
        /// command's async lambda.
        /// </summary>
        public Command SubPageCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        await CoreMethods.PushPageModel<PurchasePageModel>();
                    }
                    catch (Exception ex)
                    {
                        // The report runs on the thread pool and is not awaited, so the handler
                        // logs to the console and returns without waiting for the report to
                        // finish.
                        Task.Run
                        (
                            () => JallaVio.Services.AnalyticsService.Report(
                                ex,
                                "SubPageCommand"
                            )
                        );
                        Console.WriteLine("Error navigation to subscription page: " + ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Same shape as SubPageCommand, but pushes CancleSubscriptionPageModel and reports under
        /// its own tag.
        /// </summary>
        public Command CancleSubPageCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        await CoreMethods.PushPageModel<CancleSubscriptionPageModel>();
                    }
                    catch (Exception ex)
                    {
                        Task.Run
                        (
                            () => JallaVio.Services.AnalyticsService.Report(
                                ex,
                                "CancleSubPageCommand"
                            )
                        );
                        Console.WriteLine("Error navigation to subscription page: " + ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Opens AppService.StoreUrl through Xamarin.Essentials' Launcher on iOS or Android; on any
        /// other RuntimePlatform neither branch runs and the command does nothing.
        /// </summary>
        public Command SwitchStoreCommand
        {
            get
            {

                return new Command(async () =>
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
                        Task.Run
                        (
                            () => JallaVio.Services.AnalyticsService.Report(
                                ex,
                                "SwitchStoreCommand"
                            )
                        );
                        Console.WriteLine("Error navigation to settings page: " + ex.Message);
                    }
                });
            }
        }

        #endregion

        #region List

        /// <summary>
        /// Display names for the language picker; each entry must match a case label in
        /// SelectedLanguage and in the constructor, otherwise the setter falls to its default and
        /// stores English.
        /// </summary>
        public List<string> LanguageList { get; } = new List<string>()
        {
            "Deutsch", "English", "Türk", "中文", "Italiano", "Hrvatski/Српски"
        };
        /// <summary>
        /// Values for the theme picker; "Dark" and "Light" are the two cases SelectedTheme
        /// recognises.
        /// </summary>
        public List<string> ThemeList { get; } = new List<string>()
        {
            "Dark", "Light"
        };

        #endregion

        #region Strings

        /// <summary>
        /// Both values are copied from AppService once, when the page model is created.
        /// </summary>
        public string BuildNumber { get; } = AppService.BuildNumber;
        public string VersionNumber { get; } = AppService.AppVersion;

        /// <summary>
        /// Backing field that the constructor writes directly so that its following setter call
        /// sees no change.
        /// </summary>
        private string selectedLanguage;

        public string SelectedLanguage
        {
            get => selectedLanguage;
            set
            {
                // Null and unchanged values are ignored, so re-selecting the current language does
                // no work and a picker reporting null does not reset the language.
                if (selectedLanguage != value && value != null)
                {
                    selectedLanguage = value;

                    // Maps the display name to App.LanguageType and stores the English enum name
                    // under AppLanguage; for example "中文" sets LanguageType.Chinese and stores
                    // "Chinese". Any unlisted name sets and stores English.
                    switch (selectedLanguage)
                    {
                        case "Deutsch":
                            App.Language = App.LanguageType.German;
                            databaseService.UpdateDBValue("AppLanguage", "German");
                            break;
                        case "English":
                            App.Language = App.LanguageType.English;
                            databaseService.UpdateDBValue("AppLanguage", "English");
                            break;
                        case "Türk":
                            App.Language = App.LanguageType.Turkish;
                            databaseService.UpdateDBValue("AppLanguage", "Turkish");
                            break;
                        case "中文":
                            App.Language = App.LanguageType.Chinese;
                            databaseService.UpdateDBValue("AppLanguage", "Chinese");
                            break;
                        case "Italiano":
                            App.Language = App.LanguageType.Italian;
                            databaseService.UpdateDBValue("AppLanguage", "Italian");
                            break;
                        case "Hrvatski/Српски":
                            App.Language = App.LanguageType.Serbian;
                            databaseService.UpdateDBValue("AppLanguage", "Serbian");
                            break;
                        default:
                            App.Language = App.LanguageType.English;
                            databaseService.UpdateDBValue("AppLanguage", "English");
                            break;
                    }

                    // When App.HasInAppPurchase is true, topic registration is initialised again
                    // after the language has changed.
                    if (App.HasInAppPurchase)
                    {
                        App.InitRegisterForTopic();
                    }

                    // Rebuilds the app's pages with argument 0 once the new language is set and
                    // stored.
                    SplashPage.SetupPages(0);
                }
            }
        }

        private string selectedTheme;

        public string SelectedTheme
        {
            get => selectedTheme;
            set
            {
                // Uses the same null and change guard as SelectedLanguage; any value other than
                // "Light" stores "Dark", and every branch reloads the theme after writing it.
                if (selectedTheme != value && value != null)
                {
                    selectedTheme = value;
                    switch (selectedTheme)
                    {
                        case "Dark":
                            databaseService.UpdateDBValue("AppTheme", "Dark");   
                            AppService.LoadSelectedTheme();
                            break;
                        case "Light":
                            databaseService.UpdateDBValue("AppTheme", "Light");
                            AppService.LoadSelectedTheme();
                            break;
                        default:
                            databaseService.UpdateDBValue("AppTheme", "Dark");   
                            AppService.LoadSelectedTheme();
                            break;
                    }

                    // Pages are rebuilt after the theme has been loaded.
                    SplashPage.SetupPages(0);
                }
            }
        }

        #endregion

        #region Switch

        private bool switchSelectedTheme;

        /// <summary>
        /// Switch on means Light; the getter derives its state from AppService.SelectedThemeString
        /// rather than the backing field, so "Dark" yields false whatever was last assigned.
        /// </summary>
        public bool SwitchSelectedTheme
        {
            get
            {
                if (AppService.SelectedThemeString == "Dark")
                {
                    return false;
                }

                return true;
            }

            // There is no change check here, so every assignment writes the theme, reloads it,
            // rebuilds the pages and raises PropertyChanged.
            set
            {
                switchSelectedTheme = value;
                if (switchSelectedTheme == false)
                {
                    databaseService.UpdateDBValue("AppTheme", "Dark");
                    AppService.LoadSelectedTheme();
                }
                else
                {
                    databaseService.UpdateDBValue("AppTheme", "Light");
                    AppService.LoadSelectedTheme();
                }

                SplashPage.SetupPages(0);
                this.RaisePropertyChanged();
            }
        }

        private bool switchLiveTip;

        /// <summary>
        /// Master toggle for the livetip topic; its setter also governs whether the two sub-toggles
        /// are enabled.
        /// </summary>
        public bool SwitchLiveTip
        {
            get
            {
                return switchLiveTip;
            }
            
            set
            {
                // Every assignment to the master toggle enables both sub-toggles again.
                SwitchLiveTipIOEnabled = true;
                SwitchLiveTipNIOEnabled = true;

                switchLiveTip = value;
                
                // In the Light purchase state the livetip topic is removed and the field is forced
                // to false; asking for true starts navigation to the purchase page without waiting
                // for it.
                if (AppService.PurchaseSate == AppService.PurchaseStates.Light)
                {
                    var selection = value;
                    App.DeRegisterForTopic("livetip");
                    switchLiveTip = false;
                    
                    if (selection == true)
                    {
                        CoreMethods.PushPageModel<PurchasePageModel>();
                    }
                }
                
                // In every state except Premium, the final field value decides registration and
                // the stored flag. For example, Light with true gives field false, then
                // deregisters and stores "FALSE". In Premium the field changes but no topic call
                // or write happens.
                if(AppService.PurchaseSate != AppService.PurchaseStates.Premium)
                {
                    if (switchLiveTip == false)
                    {
                        App.DeRegisterForTopic("livetip");
                        databaseService.UpdateDBValue("SwitchLiveTip", "FALSE");
                    }
                    else
                    {
                        App.RegisterForTopic("livetip");
                        databaseService.UpdateDBValue("SwitchLiveTip", "TRUE");
                    }
                }

                
                // Raised after the Light override so that a bound switch turned on returns to off.
                this.RaisePropertyChanged();
            }
        }

        private bool switchLiveTipIO;

        /// <summary>
        /// Toggle for the livetipio topic, persisted under SwitchLiveTipIO.
        /// </summary>
        public bool SwitchLiveTipIO
        {
            get
            {
           
                return switchLiveTipIO;
            }
            
            // There is no change check, so each assignment calls RegisterForTopic or
            // DeRegisterForTopic and rewrites the stored flag, including the restore done in
            // ViewIsAppearing.
            set
            {
                switchLiveTipIO = value;
                if (switchLiveTipIO == false)
                {
                    App.DeRegisterForTopic("livetipio");
                    databaseService.UpdateDBValue("SwitchLiveTipIO", "FALSE");
                }
                else
                {
                    App.RegisterForTopic("livetipio");
                    databaseService.UpdateDBValue("SwitchLiveTipIO", "TRUE");

                }

                this.RaisePropertyChanged();
            }
        }

        private bool switchLiveTipNIO;

        /// <summary>
        /// Mirrors SwitchLiveTipIO for the livetipnio topic and the SwitchLiveTipNIO key.
        /// </summary>
        public bool SwitchLiveTipNIO
        {
            get
            {
         
                return switchLiveTipNIO;
            }
            
            set
            {
                switchLiveTipNIO = value;
                if (switchLiveTipNIO == false)
                {
                    App.DeRegisterForTopic("livetipnio");
                    databaseService.UpdateDBValue("SwitchLiveTipNIO", "FALSE");
                }
                else
                {
                    App.RegisterForTopic("livetipnio");
                    databaseService.UpdateDBValue("SwitchLiveTipNIO", "TRUE");
                }

                this.RaisePropertyChanged();
            }
        }

        private bool switchLiveTipIOEnabled;

        /// <summary>
        /// Enablement of the IO sub-toggle; in this class it is only set to true, by the
        /// SwitchLiveTip setter.
        /// </summary>
        public bool SwitchLiveTipIOEnabled
        {
            get
            {
                return switchLiveTipIOEnabled;
            }
            set
            {
                switchLiveTipIOEnabled = value;
                this.RaisePropertyChanged();
            }
        }

        private bool switchLiveTipNIOEnabled;

        /// <summary>
        /// Enablement of the NIO sub-toggle, set to true by the SwitchLiveTip setter in the same
        /// way.
        /// </summary>
        public bool SwitchLiveTipNIOEnabled
        {
            get
            {
                return switchLiveTipNIOEnabled;
            }
            set
            {
                switchLiveTipNIOEnabled = value;
                this.RaisePropertyChanged();
            }
        }

        #endregion

        #region Visual

        /// <summary>
        /// Raw storage for the notifications block's visibility; the property below wraps it so
        /// that changes raise PropertyChanged.
        /// </summary>
        public bool IsVisibleBlock_Notifications_ { get; set; }

        public bool IsVisibleBlock_Notifications
        {
            get => IsVisibleBlock_Notifications_;
            set
            {
                IsVisibleBlock_Notifications_ = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Raw storage for the subscription block's visibility, wrapped by the notifying property
        /// below.
        /// </summary>
        public bool IsVisibleBlock_Subscription_ { get; set; }

        public bool IsVisibleBlock_Subscription
        {
            get => IsVisibleBlock_Subscription_;
            set
            {
                IsVisibleBlock_Subscription_ = value;
                this.RaisePropertyChanged();
            }
        }

        #endregion

        #region Ctor

        /// <summary>
        /// The database service is assigned before the language section because the
        /// SelectedLanguage setter writes through it.
        /// </summary>
        public SettingsPageModel(
            IDatabase databaseService, 
            IFavoritService favoritService,
            IBillingService billingService,
            IRESTService restService,
            ILastGoalStatsService lastGoalStatsService,
            IMinuteStatsService minuteStatsService) : base(favoritService, billingService, restService, lastGoalStatsService, minuteStatsService)
        {
            this.databaseService = databaseService;

            #region Language

            // Each case writes the backing field first, so the setter call that follows finds the
            // value unchanged and skips persisting, topic registration and the page rebuild; the
            // picker still receives the current language.
            switch (App.Language)
            {
                case App.LanguageType.German:
                    selectedLanguage = "Deutsch";
                    SelectedLanguage = "Deutsch";
                    break;
                case App.LanguageType.English:
                    selectedLanguage = "English";
                    SelectedLanguage = "English";
                    break;
                case App.LanguageType.Turkish:
                    selectedLanguage = "Türk";
                    SelectedLanguage = "Türk";
                    break;
                case App.LanguageType.Chinese:
                    selectedLanguage = "中文";
                    SelectedLanguage = "中文";
                    break;
                case App.LanguageType.Italian:
                    selectedLanguage = "Italiano";
                    SelectedLanguage = "Italiano";
                    break;
                case App.LanguageType.Serbian:
                    selectedLanguage = "Hrvatski/Српски";
                    SelectedLanguage = "Hrvatski/Српски";
                    break;
                default:
                    selectedLanguage = "English";
                    SelectedLanguage = "English";
                    break;
            }
            #endregion
        }

        #endregion

        #region ViewIsAppearing
        /// <summary>
        /// As an async void override, the work after the first await finishes after the caller has
        /// returned; the toggles are restored only after the visibility update completes.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            SendEventScreeView("Settings");

            await SetVisibleStatusOfFields();

            // The Light purchase state forces the master toggle off, and its setter also
            // deregisters the topic.
            if (AppService.PurchaseSate == AppService.PurchaseStates.Light)
            {
                SwitchLiveTip = false;
            }
            else
            {
                // Stored flags are compared after ToUpper, so "true" counts as TRUE, and any other
                // non-empty value means off. An empty read is treated as no saved choice and
                // defaults the toggle to on.
                var selection = databaseService.ReadDBValue("SwitchLiveTip");
                if (selection != String.Empty)
                {
                    if (selection.ToUpper() == "TRUE")
                    {
                        SwitchLiveTip = true;
                    }
                    else
                    {
                        SwitchLiveTip = false;
                    }
                }
                else
                {
                    SwitchLiveTip = true;

                    // For the bundle identifier compared here the default is off. The earlier true
                    // assignment has already registered the topic and stored "TRUE", so this
                    // second assignment deregisters it and stores "FALSE".
                    if(AppService.BundleIdentifier == "com.brilemex-software.1x2livetip-intern")
                    {
                        SwitchLiveTip = false;
                    }
                }
            }

            #region IO

            // Restores the IO toggle with the same rules as the master toggle, except that the
            // purchase state is not consulted.
            var selectionIO = databaseService.ReadDBValue("SwitchLiveTipIO");
            if (selectionIO != String.Empty)
            {
                if (selectionIO.ToUpper() == "TRUE")
                {
                    SwitchLiveTipIO = true;
                }
                else
                {
                    SwitchLiveTipIO = false;
                }
            }
            else
            {
                SwitchLiveTipIO = true;

                if (AppService.BundleIdentifier == "com.brilemex-software.1x2livetip-intern")
                {
                    SwitchLiveTipIO = false;
                }
            }

            #endregion

            #region NIO

            // Restores the NIO toggle with the same rules as the IO toggle.
            var selectionNIO = databaseService.ReadDBValue("SwitchLiveTipNIO");
            if (selectionNIO != String.Empty)
            {
                if (selectionNIO.ToUpper() == "TRUE")
                {
                    SwitchLiveTipNIO = true;
                }
                else
                {
                    SwitchLiveTipNIO = false;
                }
            }
            else
            {
                SwitchLiveTipNIO = true;
                if (AppService.BundleIdentifier == "com.brilemex-software.1x2livetip-intern")
                {
                    SwitchLiveTipNIO = false;
                }
            }

            #endregion
        }

        #endregion

        #region WebViewHandler

        /// <summary>
        /// Pushes ImprintPageModel with no init data, non-modal and animated, using FreshMvvm's
        /// PushPageModel parameters; errors are reported and logged instead of being rethrown.
        /// </summary>
        private async Task ImprintWebViewHandler()
        {
            try
            {
                await CoreMethods.PushPageModel<ImprintPageModel>(null,false,true);
            }
            catch (Exception ex)
            {
                Task.Run
                (
                    () => JallaVio.Services.AnalyticsService.Report(
                        ex,
                        "ImprintWebViewHandler"
                    )
                );
                Console.WriteLine("Error navigation to Imprint page: " + ex.Message);
            }
        }

        /// <summary>
        /// Same as ImprintWebViewHandler for PrivacyPageModel.
        /// </summary>
        private async Task PrivacyWebViewHandler()
        {
            try
            {
                await CoreMethods.PushPageModel<PrivacyPageModel>(null, false, true);
            }
            catch (Exception ex)
            {
                Task.Run
                (
                    () => JallaVio.Services.AnalyticsService.Report(
                        ex,
                        "PrivacyWebViewHandler"
                    )
                );
                Console.WriteLine("Error navigation to Privacy page: " + ex.Message);
            }
        }

        /// <summary>
        /// Same as ImprintWebViewHandler for TermsPageModel.
        /// </summary>
        private async Task TermsWebViewHandler()
        {
            try
            {
                await CoreMethods.PushPageModel<TermsPageModel>(null, false, true);
            }
            catch (Exception ex)
            {
                Task.Run
                (
                    () => JallaVio.Services.AnalyticsService.Report(
                        ex,
                        "TermsWebViewHandler"
                    )
                );
                Console.WriteLine("Error navigation to Terms page: " + ex.Message);
            }
        }

        #endregion

        #region Misc

        /// <summary>
        /// Runs on the thread pool, so the visibility setters raise PropertyChanged from there. A
        /// logged-in user sees both the notifications and subscription blocks, and any other user
        /// state hides both.
        /// </summary>
        private async Task SetVisibleStatusOfFields()
        {
            await Task.Run(() =>
            {
                switch (AppService.Userstate)
                {
                    case AppService.UserStates.LoggedIn:
                        {
                            IsVisibleBlock_Notifications = true;
                            IsVisibleBlock_Subscription = true;
                            break;
                        }
                    default:
                        {
                            IsVisibleBlock_Notifications = false;
                            IsVisibleBlock_Subscription = false;
                            break;
                        }
                }
            });
        }

        #endregion
    }
}
