/*
 * Runs the login screen and decides where the app goes after it. Each time the view appears, the
 * dynamic config is loaded and WhatWeWillDo routes by AppService.Userstate. Logged-in users get
 * their subscription state set and land in the tabbed main page built by SetupPages, registered
 * users are sent to the code page, and everyone else sees the login form. The login command hands
 * the typed credentials to the login service, logs in and then runs the same routing again. The
 * firstRun and firstPurchasePageShowed flags limit their steps to the first pass of this instance.
 */
using System;

using System.Threading.Tasks;
using Acr.UserDialogs;
using JallaVio.
FreshMVVMPageColor;
using JallaVio.Helper;
using JallaVio.Interfaces;
using JallaVio.Model;
using JallaVio.Model.REST.Config;
using JallaVio.Services;
using JallaVio.Services.Interfaces;
using EvteFen.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Application = Xamarin.Forms.Application;

namespace JallaVio
{
    public class SetupPageModel : BasePageModel
    {
        /// <summary>
        /// Loaded on every appearance, and the load finishes before routing starts.
        /// </summary>
        private readonly IDynamicConfigService dynamicConfigService;
        // button
        public System.Windows.Input.ICommand LoginCommand { get; private set; }
        public System.Windows.Input.ICommand RegistrationCommand { get; private set; }
        public System.Windows.Input.ICommand ForgotPasswordCommand { get; private set; }
        public System.Windows.Input.ICommand OpenSettingsCommand { get; private set; }

        // Infobox 
        public InfoboxMessageModel infobox { get; set; } = new InfoboxMessageModel();

        /// <summary>
        /// Raises a change notification on every assignment so bindings see the new value; every
        /// assignment in this class sets it to true, none back to false.
        /// </summary>
        public bool LoginIsVisible { get { return _LoginIsVisible; } set { _LoginIsVisible = value; RaisePropertyChanged("LoginIsVisible"); } }
        private bool _LoginIsVisible { get; set; }

        // Buttons
        public ButtonActiveStatusModel loginButtonActiveStatus { get; set; } = new ButtonActiveStatusModel();

        // Textbox
        private string UserName_ { get; set; }
        /// <summary>
        /// Every assignment re-evaluates the login button state, so the button follows the current
        /// text.
        /// </summary>
        public string UserName { get { return UserName_; } set { UserName_ = value; SetLoginButtinActiveStatus(UserName_); } }

        /// <summary>
        /// Plain auto-property without change notification; only LoginHandler reads it, when it
        /// hands it to the login service.
        /// </summary>
        public string Password { get; set; }

        private RestConfig restConfig = new RestConfig();
        /// <summary>
        /// Makes WhatWeWillDo load the stored user state from the login service only on its first
        /// run for this instance; later passes use AppService.Userstate as it stands.
        /// </summary>
        private bool firstRun { get; set; } = true;
        /// <summary>
        /// True until an expired subscription has been seen once: on that first time WhatWeWillDo
        /// pushes the purchase page, and every later pass marks the user as Light instead.
        /// </summary>
        private bool firstPurchasePageShowed { get; set; } = true;

        public SetupPageModel(IFavoritService favoritService,
                              IBillingService billingService,
                              IRESTService restService,
                              ILastGoalStatsService lastGoalStatsService,
                              IMinuteStatsService minuteStatsService,
                              ILoginService loginService,
                              IPropertiesService propertiesService,
                              IDynamicConfigService dynamicConfigService) : base(favoritService,
                                                                                 billingService,
                                                                                 restService,
                                                                                 lastGoalStatsService,
                                                                                 minuteStatsService)

        {
            this.loginService = loginService;
            this.propertiesService = propertiesService;
            this.dynamicConfigService = dynamicConfigService;


            // Each Command wraps an async handler in an async lambda, so Execute returns at the
            // handler's first await and the Command does not observe the handler's exceptions.
            LoginCommand = new Command(async () => await LoginHandler());
            RegistrationCommand = new Command(async () => await RegistrationHandler());
            ForgotPasswordCommand = new Command(async () => await ForgotPasswordHandler());

            OpenSettingsCommand = new Command(async () => await OpenSettingsHandler());
        }

        private async Task RegistrationHandler()
        {
            SendEvent("RegistrationHandler", "GameType", "RegistrationPage");
            await CoreMethods.PushPageModel<RegisterPageModel>(true);

        }


        private async Task ForgotPasswordHandler()
        {
            SendEvent("ForgotPasswordHandler", "GameType", "ForgotPassword");
            await CoreMethods.PushPageModel<ForgotPasswordPageModel>(true);
        }
        /// <summary>
        /// Shows a loading dialog, checks the user name as an e-mail address, hands user name and
        /// password to the login service and then branches. When CheckLoginData fails, or when
        /// Login succeeds, the form is kept visible and WhatWeWillDo routes from the new state;
        /// when Login returns false nothing further happens here.
        /// </summary>
        private async Task LoginHandler()
        {
            // User dialog
            UserDialogs.Instance.ShowLoading("Loading...");

            //Setp 1: Save userinput in config for login service
            SendEvent("LoginHandler", "GameType", "Login");
            // An invalid address returns here, after hiding the loading dialog opened above.
            if (!await Helper.ValidateEmail.IsValidEmail(UserName))
            {
                UserDialogs.Instance.HideLoading();
                return;
            }
            // CheckLoginData and Login below take no arguments, so the typed credentials reach the
            // service only through this call, which must come first.
            await loginService.SetLoginData(UserName, Password);
            // The loading dialog is closed before Login runs, so no indicator is shown while Login
            // is awaited.
            UserDialogs.Instance.HideLoading();


            if (!loginService.CheckLoginData())
            {
                LoginIsVisible = true;
                await WhatWeWillDo();

                return;
            }

            // Only a successful Login leads to routing; on false the page stays as it is.
            if (await loginService.Login())
            {
                LoginIsVisible = true;
                await WhatWeWillDo();

            }
        }

        /// <summary>
        /// Pushes the settings page with no init data; a navigation failure is reported to
        /// analytics on a background task and written to the console, and the page stays where it
        /// was.
        /// </summary>
        private async Task OpenSettingsHandler()
        {
            try
            {
                await CoreMethods.PushPageModel<SettingsPageModel>(null, false, true);
            }
            catch (Exception ex)
            {
                Task.Run(() => Services.AnalyticsService.Report(ex));
                Console.WriteLine("Error navigation to settings page: " + ex.Message);
            }

        }
        /// <summary>
        /// async void override: the base call and screen event run first, while the config load and
        /// routing complete after the framework call has returned. It runs on each appearance, so
        /// coming back from the purchase or code page routes again.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            SendEventScreeView("LoginPage");
            await dynamicConfigService.Load();
            await WhatWeWillDo();

        }

        /// <summary>
        /// Called from the UserName setter on every change. A null, blank or short input (three
        /// characters or fewer) first disables the button, but IsValidEmail then runs for every
        /// input and its answer sets the final state; for "abc" the first branch disables the
        /// button and the validator's result decides again.
        /// </summary>
        public async void SetLoginButtinActiveStatus(string email)
        {
            if (String.IsNullOrEmpty(email) || String.IsNullOrWhiteSpace(email) || email.Length <= 3)
            {
                loginButtonActiveStatus.IsEnabled = false;
            }
            if (await ValidateEmail.IsValidEmail(email))
            {
                loginButtonActiveStatus.IsEnabled = true;
            }
            else
            {
                loginButtonActiveStatus.IsEnabled = false;
            }
        }


        /// <summary>
        /// Routes by user and subscription state and ends on the login form, the purchase page, the
        /// code page or the tabbed main page. Any exception inside clears the stored user data
        /// through the login service and pops to the root page without animation.
        /// </summary>
        private async Task WhatWeWillDo()
        {
            try
            {
                SendEventScreeView("SetupPage");
                if (firstRun)
                {
                    firstRun = false;
                    await loginService.LoadUserState();
                }

                // Logged-in path: every branch inside ends in return, either on the login form, on
                // the purchase page or in the tabbed main page.
                if (AppService.Userstate == AppService.UserStates.LoggedIn)
                {
                    // Without purchase data, IsLoggedIn(false) is asked before the expiry date is
                    // read; a false answer falls back to the login form.
                    if (AppService.Purchase == null)
                    {
                        if (!await loginService.IsLoggedIn(false))
                        {
                            LoginIsVisible = true;
                            return;
                        }
                    }

                    // Both sides are compared in UTC; the stored date is treated as local time
                    // unless its Kind is Utc, so 12:00 local in UTC+2 counts as 10:00 UTC. A date
                    // exactly equal to now already counts as expired.
                    if (AppService.Purchase.PurchaseDateExpired.ToUniversalTime() > DateTime.UtcNow)
                    {
                        AppService.PurchaseSate = AppService.PurchaseStates.Premium;
                    }
                    else 
                    {
                        // First expired pass for this instance: show the purchase page and stop
                        // without building tabs; when the view appears again the flag is false and
                        // the user continues as Light.
                        if (firstPurchasePageShowed)
                        {
                            firstPurchasePageShowed = false;
                            await CoreMethods.PushPageModel<PurchasePageModel>(true);
                            return;
                        }
                        else
                        {
                            AppService.PurchaseSate = AppService.PurchaseStates.Light;
                        }
                    }
                    // Replaces Application.Current.MainPage with a new tabbed container and
                    // selects index 2, the live overview tab in the order SetupPages adds them.
                    SetupPages(2);

                    await CoreMethods.PopToRoot(true);
                    return;

                }
                else if (AppService.Userstate == AppService.UserStates.Registered)
                {
                    // A registered user is pushed to the code page rather than shown the login
                    // form.
                    await CoreMethods.PushPageModel<CodePageModel>(true);
                    return;
                }
                else if (AppService.Userstate != AppService.UserStates.LoggedIn)
                {
                    LoginIsVisible = true;
                    return;
                }

                if (!loginService.CheckLoginData())
                {
                    LoginIsVisible = true;
                    return;
                }

                if (!await loginService.IsLoggedIn(false))
                {
                    LoginIsVisible = true;
                    return;
                }
                else
                {
                    LoginIsVisible = true;
                    return;
                }
            }
            catch (Exception r)
            {
                Console.WriteLine("Error SetuPage: " + r.Message);
                await loginService.ClearUserData();
                await CoreMethods.PopToRoot(false);

            }
        }

        /// <summary>
        /// Builds the main tabbed navigation and makes it the application's MainPage; tabpage is an
        /// index into the five tabs added below (0 upcoming, 1 multi tip, 2 live, 3 favorites, 4
        /// history). It also stores the container in App.TabbedNavigation and hooks tab changes.
        /// </summary>
        public static void SetupPages(int tabpage)
        {
            var page = new SpecialTabbedNavigationContainer();
            page.On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
            // Loaded before the colour resources are read below.
            AppService.LoadSelectedTheme();

            try
            {
                string MultiCheckTabeName = TranslationTables.Translate("ComboTipTabPageTitle");
                // Android gets its own translation key for the multi tip title; the title chosen
                // here is also what the tab-change handler compares against.
                if (Device.RuntimePlatform == Device.Android)
                {
                    MultiCheckTabeName = TranslationTables.Translate("ComboTipTabPageTitle_Android");
                }
                page.AddTab<NextPageModel>
                    (
                    TranslationTables.Translate("UpcomingEventsTabPageTitle"), "UpcomingEventsTabIcon.png"
                    );
                page.AddTab<CombiTip2PageModel>
                    (
                    MultiCheckTabeName, "MultiTip.png"
                    );
                page.AddTab<LiveOverviewPageModel>
                    (
                    TranslationTables.Translate("LiveGameTabPageTitle"), "LiveTabIcon.png"
                    );
                page.AddTab<FavoritPageModel>
                    (
                    TranslationTables.Translate("FavoritTabPageTitle"), "Favorit.png"
                    );
                page.AddTab<HistoryOverviewPageModel>
                    (
                    TranslationTables.Translate("TipHistoryTabPageTitle"), "TipHistoryTabIcon.png"
                    );


                // MainPage is replaced before the selected tab is set; an index outside 0..4
                // throws there and ends in the catch, with the new page already in place.
                Application.Current.MainPage = page;
                page.SelectedItem = page.Children[tabpage];

                // Read from application resources; a missing key or a value that is not a Color
                // throws, and the catch below only logs it.
                page.BarTextColor = (Color)Application.Current.Resources["NavigationBarActiveTextColor"];
                page.BarBackgroundColor = (Color)Application.Current.Resources["NavigationBarColor"];
                page.SelectedTabColor = (Color)Application.Current.Resources["NavigationBarActiveTextColor"];
                page.UnselectedTabColor = (Color)Application.Current.Resources["NavigationBarTextColor"];


                App.TabbedNavigation = page;

                // Tabs are told apart by their translated title. For each matched tab the handler
                // sets App.CurrentGamePage and, for every tab but the live one, sends a
                // MessagingCenter message from Application.Current with an empty argument.
                page.CurrentPageChanged += (object sender, EventArgs e) =>
                {
                    // Reads the container from MainPage instead of the sender, so the handler does
                    // nothing once another page has replaced it.
                    var tabbedPage = Application.Current.MainPage as SpecialTabbedNavigationContainer;
                    if (tabbedPage != null)
                    {
                        if (tabbedPage.CurrentPage.Title == TranslationTables.Translate("LiveGameTabPageTitle"))
                        {
                            App.CurrentGamePage = App.CurrentPageForTemplateSelectorType.LiveGamePage;
                        }
                        if (tabbedPage.CurrentPage.Title == TranslationTables.Translate("TipHistoryTabPageTitle"))
                        {
                            App.CurrentGamePage = App.CurrentPageForTemplateSelectorType.HistoryGamePage;

                            MessagingCenter.Send(Application.Current, "LoadHistoryGames", "");
                        }
                        // Matches either multi tip title, so the check holds on Android and on
                        // other platforms.
                        if (
                            tabbedPage.CurrentPage.Title == MultiCheckTabeName ||
                              tabbedPage.CurrentPage.Title == TranslationTables.Translate("ComboTipTabPageTitle")
                          )
                        {
                            App.CurrentGamePage = App.CurrentPageForTemplateSelectorType.MultiCheck;
                            MessagingCenter.Send(Xamarin.Forms.Application.Current, "LoadMultiCheck", "");
                        }
                        if (tabbedPage.CurrentPage.Title == TranslationTables.Translate("FavoritTabPageTitle"))
                        {
                            App.CurrentGamePage = App.CurrentPageForTemplateSelectorType.Favorit;

                            MessagingCenter.Send(Application.Current, "LoadFavoritGames", "");
                        }
                        if (tabbedPage.CurrentPage.Title == TranslationTables.Translate("UpcomingEventsTabPageTitle"))
                        {
                            App.CurrentGamePage = App.CurrentPageForTemplateSelectorType.Favorit;

                            MessagingCenter.Send(Application.Current, "LoadUpcomingEvents", "");
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error creating Tab pages: " + ex.Message);

            }
        }


    }
}
