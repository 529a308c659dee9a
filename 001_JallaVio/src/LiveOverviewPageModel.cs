/*
 * View model for the live-games tab. On appearing, it settles the subscription state: it asks the
 * store once when App.InitPurchaseDialog is set, and otherwise sends users without a purchase to
 * the subscription page. For subscribers it then loads the game list and starts a one-second
 * auto-reload timer. LoadGamesList gets items from LoadGameItems, which first runs CheckTrialMode
 * to set the trial and banner flags, then reads from the REST call or from JSON cached under
 * cacheKeyName; the items are marked as favourites and passed to SetItems. The timer stops once
 * AutoReloadisEnabled is cleared or App.NetworkError is set, and a MessagingCenter subscription
 * opens a game's detail page from push-notification data.
 */
using Acr.UserDialogs;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using JallaVio.Interfaces;
using FreshMvvm;
using Newtonsoft.Json;
using JallaVio.Helper;
using System.Collections.Generic;
using JallaVio.Model.REST.Config;
using EvteFen.Services;
using EvteFen.Services.Interfaces;
using System.Linq;
using JallaVio.Model.REST;
using JallaVio.Services;
using System.Net;

namespace JallaVio
{
    /// <summary>
    /// Services, Items, CoreMethods and the lastGoalStatsService, loginService and
    /// propertiesService fields come from BasePageModel; the constructor fills several of these
    /// base fields itself.
    /// </summary>
    public class LiveOverviewPageModel : BasePageModel
    {
        readonly IDatabase databaseService;
        readonly IUserDialogs userDialogService;
        /// <summary>
        /// Built over the injected database in the constructor; LoadGameItems uses it to decide
        /// between the REST call and the cached JSON.
        /// </summary>
        protected readonly CacheManager CacheManager;
        private bool firstRun { get; set; } = true;
        private bool pullToReloadIsRefreshing { get; set; }

        public bool PullToReloadIsRefreshing
        {
            get
            {
                return pullToReloadIsRefreshing;
            }
            set
            {
                pullToReloadIsRefreshing = value;
                RaisePropertyChanged(nameof(PullToReloadIsRefreshing));
            }
        }

        private string checkPurchaseDate { get; set; } = "";

        public static bool AutoRefreshDisabled = false;

        private bool autoReloadisEnabled { get; set; }

        /// <summary>
        /// Clearing this flag stops the running auto-reload timer at its next tick. Setting it back
        /// to true does not start a timer by itself, so each caller that enables it also calls
        /// AutoLoadGamesList, directly or through LoadData.
        /// </summary>
        public bool AutoReloadisEnabled
        {
            get
            {
                return autoReloadisEnabled;
            }
            set
            {
                autoReloadisEnabled = value;
                RaisePropertyChanged(nameof(AutoReloadisEnabled));
            }
        }

        // The number of the newest auto reload timer; an older one stops on its next tick.
        private int autoReloadTimer;

        /// <summary>
        /// Counts timer ticks since the last automatic reload. The timer and ViewIsDisappearing
        /// write the backing field directly, so those changes raise no PropertyChanged for
        /// AutoReloadCounter.
        /// </summary>
        private int autoReloadCounter { get; set; }

        public int AutoReloadCounter
        {
            get
            {
                return autoReloadCounter;
            }
            set
            {
                autoReloadCounter = value;
                RaisePropertyChanged(nameof(AutoReloadCounter));
            }
        }

        private int purchaseCheckCounter { get; set; }

        public int PurchaseCheckCounter
        {
            get
            {
                return purchaseCheckCounter;
            }
            set
            {
                purchaseCheckCounter = value;
                RaisePropertyChanged(nameof(PurchaseCheckCounter));
            }
        }

        private int freetrialCheckCounter { get; set; }

        public int FreeTrialCheckCounter
        {
            get
            {
                return freetrialCheckCounter;
            }
            set
            {
                freetrialCheckCounter = value;
                RaisePropertyChanged(nameof(FreeTrialCheckCounter));
            }
        }

        /// <summary>
        /// True while LoadGamesList runs, so the timer will not start a second load on top of it.
        /// LoadGamesList writes the backing field, so no change notification is raised.
        /// </summary>
        private bool loadDataBlocker { get; set; }

        public bool LoadDataBlocker
        {
            get
            {
                return loadDataBlocker;
            }
            set
            {
                loadDataBlocker = value;
                RaisePropertyChanged(nameof(LoadDataBlocker));
            }
        }

        private bool isVisibleGameListView { get; set; }

        public bool IsVisibleGameListView
        {
            get
            {
                return isVisibleGameListView;
            }
            set
            {
                isVisibleGameListView = value;
                RaisePropertyChanged(nameof(IsVisibleGameListView));
            }
        }

        private bool isVisibleNoGamesGrid { get; set; }

        public bool IsVisibleNoGamesGrid
        {
            get
            {
                return isVisibleNoGamesGrid;
            }
            set
            {
                isVisibleNoGamesGrid = value;
                RaisePropertyChanged(nameof(IsVisibleNoGamesGrid));
            }
        }

        private bool isVisibleNoPurchase { get; set; }

        public bool IsVisibleNoPurchase
        {
            get
            {
                return isVisibleNoPurchase;
            }
            set
            {
                isVisibleNoPurchase = value;
                RaisePropertyChanged(nameof(IsVisibleNoPurchase));
            }
        }

        private string trialModeLabel { get; set; }

        public string TrialModeLabel
        {
            get
            {
                return trialModeLabel;
            }
            set
            {
                trialModeLabel = value;
                RaisePropertyChanged(nameof(TrialModeLabel));
            }
        }

        private bool isVisibleTrialMode { get; set; }

        public bool IsVisibleTrialMode
        {
            get
            {
                return isVisibleTrialMode;
            }
            set
            {
                isVisibleTrialMode = value;
                RaisePropertyChanged(nameof(IsVisibleTrialMode));
            }
        }

        private bool isVisiblePurchaseBanner { get; set; }

        public bool IsVisiblePurchaseBanner
        {
            get
            {
                return isVisiblePurchaseBanner;
            }
            set
            {
                isVisiblePurchaseBanner = value;
                RaisePropertyChanged(nameof(IsVisiblePurchaseBanner));
            }
        }
        /// <summary>
        /// Protected and settable, so a derived page model can keep its games under its own cache
        /// entry; it works together with the virtual RestService.
        /// </summary>
        protected string cacheKeyName { get; set; } = "LiveGames";

        /// <summary>
        /// Supplies the mock-store switch, the per-platform subscription names, the auto-reload
        /// interval in timer ticks and the cache lifetime for live games.
        /// </summary>
        private readonly RestConfig restConfig = new RestConfig();

        /// <summary>
        /// A new Command is built on every get. Without a purchase it only switches the refresh
        /// indicator on and off. With a purchase it restarts auto reload if needed and loads at
        /// once. The indicator is cleared only after the load finishes or fails.
        /// </summary>
        public Command PullToReloadCommand
        {
            get
            {
                return new Command(async () =>
                {
                    this.PullToReloadIsRefreshing = true;
                    try
                    {
                        if (App.HasInAppPurchase)
                        {
                            if (AutoReloadisEnabled == false)
                            {
                                AutoReloadisEnabled = true;
                                // Not awaited; it only schedules the timer. Starting a timer
                                // raises autoReloadTimer, so any older timer ends on its next
                                // tick.
                                AutoLoadGamesList();
                            }

                            this.SendEvent("Autoreload", "ScreenName", "LiveOverView");

                            // LoadGamesList hides this dialog as its first step, before fetching.
                            UserDialogs.Instance.ShowLoading("Loading...");

                            await LoadGamesList();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reporting runs as a task that is not awaited, so the command goes on at
                        // once and the refresh flag is still cleared.
                        Task.Run(() => { return AnalyticsService.Report(ex); });
                        Console.WriteLine(ex.ToString());
                    }

                    this.PullToReloadIsRefreshing = false;
                    return;
                });
            }
        }

        public Command OpenSettingsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Stops the auto-reload timer while the settings page is shown;
                    // ViewIsAppearing turns it back on and LoadData starts a new timer when this
                    // page returns.
                    AutoReloadisEnabled = false;
                    try
                    {
                        await this.CoreMethods.PushPageModel<SettingsPageModel>(null, false, true);
                    }
                    catch (Exception ex)
                    {
                        Task.Run(() => { return AnalyticsService.Report(ex); });
                        Console.WriteLine("Error navigation to settings page: " + ex.Message);
                    }
                    return;
                });
            }
        }

        public Command PurchasePageCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Unlike the other navigation commands, this push has no try/catch around it.
                    await this.CoreMethods.PushPageModel<PurchasePageModel>(null, false, true);
                    return;
                });
            }
        }

        public Command OpenSearchCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Same pattern as OpenSettingsCommand: auto reload stops while the search page
                    // is on top.
                    AutoReloadisEnabled = false;
                    try
                    {
                        await this.CoreMethods.PushPageModel<SearchPageModel>(null, false, true);
                    }
                    catch (Exception ex)
                    {
                        Task.Run(() => { return AnalyticsService.Report(ex); });
                        Console.WriteLine("Error navigation to settings page: " + ex.Message);
                    }
                    return;
                });
            }
        }

        /// <summary>
        /// Same steps as the pull-to-reload path, but without the refresh flag and without a catch.
        /// </summary>
        public Command ReloadOverviewCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (App.HasInAppPurchase)
                    {
                        if (AutoReloadisEnabled == false)
                        {
                            AutoReloadisEnabled = true;
                            AutoLoadGamesList();
                        }

                        this.SendEvent("Autoreload", "ScreenName", "LiveOverView");

                        UserDialogs.Instance.ShowLoading("Loading...");

                        await LoadGamesList();
                    }
                    return;
                });
            }
        }

        public Command PurchaseCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // The returned flag is not used here. In mock-store mode CheckPurchase sets
                    // App.HasInAppPurchase itself.
                    await CheckPurchase();
                    return;
                });
            }
        }

        /// <summary>
        /// A missing key gives an empty string, which the caller's IsNullOrWhiteSpace test treats
        /// as "no match to open".
        /// </summary>
        private string GetPushNotificationObjectValue(string key)
        {
            if (App.PushNotificationObjectDict.ContainsKey(key))
            {
                return App.PushNotificationObjectDict[key];
            }
            return string.Empty;
        }

        /// <summary>
        /// Stores the injected services; qc and the stats, login and properties services land in
        /// base-class fields. It then sets the starting visibility: list shown, no-games grid,
        /// banner and trial label hidden. Finally it clears this page's cache entry each time an
        /// instance is built.
        /// </summary>
        public LiveOverviewPageModel(IDatabase database, IRESTService restService, IUserDialogs userDialogs,
        IFavoritService favoritService, IBillingService billingService, ILastGoalStatsService lastGoalStatsService, IMinuteStatsService minuteStatsService,
        ILoginService loginService, IPropertiesService propertiesService) : base(favoritService, billingService, restService, lastGoalStatsService, minuteStatsService)
        {
            databaseService = database;
            qc = restService;
            userDialogService = userDialogs;
            this.lastGoalStatsService = lastGoalStatsService;
            this.loginService = loginService;
            this.propertiesService = propertiesService;

            IsVisibleGameListView = true;
            IsVisibleNoGamesGrid = false;
            IsVisiblePurchaseBanner = false;
            IsVisibleTrialMode = false;
            TrialModeLabel = "";
            CacheManager = new CacheManager(database);

            CacheManager.ClearCache(cacheKeyName);
        }

        /// <summary>
        /// Resets App.LastMatchId so that a match opened earlier can be opened again.
        /// App.SubscribedInternallyToPushNotification is a static flag, so only the first instance
        /// to get here subscribes, and the handler stays bound to that instance.
        /// </summary>
        private void RegisterPushNotificationHandler()
        {
            App.LastMatchId = "";
            if (!App.SubscribedInternallyToPushNotification)
            {
                App.SubscribedInternallyToPushNotification = true;
                MessagingCenter.Subscribe<Xamarin.Forms.Application>(this, "ShowDiagramBasedOnPushNotification", (Xamarin.Forms.Application sender) =>
                   {
                       if (App.PushNotificationObjectDict.Count > 0)
                       {
                           // Navigation must happen on the UI thread, so the page push is
                           // marshalled there.
                           Device.BeginInvokeOnMainThread(async () =>
                           {
                               GameItem item = new GameItem();
                               item.Id = GetPushNotificationObjectValue("matchId");
                               // If the message for match "123" arrives twice, only the first one
                               // pushes the detail page, because LastMatchId then equals "123".
                               // ViewIsAppearing and RegisterPushNotificationHandler reset it to
                               // "".
                               if (!string.IsNullOrWhiteSpace(item.Id) && App.LastMatchId != item.Id)
                               {
                                   App.LastMatchId = item.Id;
                                   Console.WriteLine("SelectToDo" + item.Id);
                                   await this.CoreMethods.PushPageModel<GameDetailPageModel>(item, false, true);
                               }
                               return;
                           });
                       }
                       return;
                   });
            }
        }

        /// <summary>
        /// Static entry point that marks the live page as the current template-selector page, then
        /// lets SplashPage rebuild the tabs with index 0 selected.
        /// </summary>
        public static void ReCheckPurchase()
        {
            App.CurrentGamePage = App.CurrentPageForTemplateSelectorType.LiveGamePage;
            SplashPage.SetupPages(0);
        }

        /// <summary>
        /// When mock store data is off, it asks CheckPurchaseStatus with the subscription name for
        /// iOS or Android; on any other platform the result stays false. When mock data is on, it
        /// returns true and sets App.HasInAppPurchase directly.
        /// </summary>
        public async Task<bool> CheckPurchase()
        {
            bool retVal = false;
            if (restConfig.UseMockStoreData == false)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    retVal = await CheckPurchaseStatus(restConfig.AboNameIOS, "4711");
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    retVal = await CheckPurchaseStatus(restConfig.AboNameAndroid, "4711");
                }
            }
            else
            {
                retVal = true;
                App.HasInAppPurchase = true;
            }
            return retVal;
        }

        /// <summary>
        /// Registers for topics, loads the list once and then starts the auto-reload timer, so the
        /// timer's first count begins after the first load. It always returns true.
        /// </summary>
        public async Task<bool> LoadData()
        {
            UserDialogs.Instance.ShowLoading("Loading...");
            IsVisibleNoPurchase = false;

            App.InitRegisterForTopic();
            UserDialogs.Instance.HideLoading();

            await LoadGamesList();
            AutoLoadGamesList();
            return true;
        }

        /// <summary>
        /// All() is used only to visit each item; the lambda always returns true, so no item is
        /// skipped. Each game gets its stats flags, the translated menu text and a back-reference
        /// to this page model. The event raised is named "SetItems", not Items.
        /// </summary>
        protected override void SetItems(List<GameItem> items)
        {
            items.All(c =>
            {
                c.DeltaStatsActive = this.lastGoalStatsService.check(c.Id);
                c.MinStatsActive = this.minuteStatsService.check(c.Id);
                c.MinStatsActiveMin = this.minuteStatsService.checkMin(c.Id);
                c.MenuItemText = TranslationTables.Translate("FavoritAdd");
                c.Base = this;
                return true;
            });
            Items = items;
            RaisePropertyChanged("SetItems");
        }
        public override void Init(object initData)
        {
            base.Init(initData);
        }

        /// <summary>
        /// An async void override, so any exception must be caught here; the catch reports it and
        /// writes it to the console. App.InitPurchaseDialog is consumed once: only the first
        /// appearance after it is set asks the store.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            this.AutoReloadisEnabled = true;
            App.LastMatchId = "";
            try
            {
                App.CurrentGamePage = App.CurrentPageForTemplateSelectorType.LiveGamePage;
                if (App.InitPurchaseDialog)
                {
                    App.InitPurchaseDialog = false;
                    UserDialogs.Instance.ShowLoading("Loading...");
                    var result = await CheckPurchase();
                    UserDialogs.Instance.HideLoading();
                    if (!result)
                    {
                        // A failed check disables auto reload, clears the purchase flag,
                        // deregisters from topics and pushes the subscription page with true as
                        // its init data.
                        AutoReloadisEnabled = false;
                        App.HasInAppPurchase = false;
                        App.InitDregisterForTopic();
                        await CoreMethods.PushPageModel<SubscriptionPageModel>(true);
                    }
                    else
                    {
                        App.HasInAppPurchase = true;
                        App.InitRegisterForTopic();
                    }
                }
                else
                {
                    // On later appearances no store call is made; the cached App.HasInAppPurchase
                    // decides whether the subscription page is pushed.
                    if (!App.HasInAppPurchase)
                    {
                        App.InitDregisterForTopic();
                        await CoreMethods.PushPageModel<SubscriptionPageModel>(true);
                    }
                }
                this.SendEventScreeView("LiveOverView");
                // Registers the push-notification handler; RegisterPushNotificationHandler itself
                // guards against subscribing more than once per app run.
                RegisterPushNotificationHandler();

                // This reads the flag after the check above, so a successful check loads data in
                // the same appearance.
                if (App.HasInAppPurchase)
                {
                    await LoadData();
                }

                // ShowInfobox clears App.CheckSystemMessage, so the infobox is fetched at most
                // once until the flag is set again.
                if (App.CheckSystemMessage)
                {
                    ShowInfobox();
                }
            }
            catch (Exception ex)
            {
                Task.Run(() => { return AnalyticsService.Report(ex); });
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Stops the timer at its next tick and resets the tick count, so the next timer starts
        /// counting from zero.
        /// </summary>
        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            AutoReloadisEnabled = false;
            autoReloadCounter = 0;
        }

        /// <summary>
        /// Fetches items, picks favourite icons for the current theme, and either shows the list or
        /// the no-games grid. loadDataBlocker brackets the whole run so the timer cannot overlap
        /// it.
        /// </summary>
        protected override async Task LoadGamesList()
        {
            loadDataBlocker = true;

            UserDialogs.Instance.HideLoading();
            var items = await LoadGameItems();

            // Dark-theme icon names are the default; the "Light" theme swaps both.
            string imageSourceActive = "FavoritSelected.png";
            string imageSourceInactive = "FavoriteDark.png";

            if (AppService.SelectedThemeString == "Light")
            {
                imageSourceActive = "FavoritSelectedLight.png";
                imageSourceInactive = "FavoriteLight.png";
            }

            // A null or empty result makes this false: the no-games grid is shown and the
            // last-goal stats are cleared.
            if (items?.Count > 0)
            {
                List<GameItem> liveGames = new List<GameItem>();

                // The stored keys of single-game favourites are compared with each item's Id
                // below.
                List<Model.FavoritItem> favList = this.favoritService.GetSingleGames();
                List<String> gameIdList = new List<String>();
                favList.ForEach(item =>
                {
                    gameIdList.Add(item.key);
                });

                items.ForEach(item =>
                {
                    // A game is a favourite when a stored key equals its id.
                    if (gameIdList.FirstOrDefault(stringToCheck => stringToCheck == item.Id) != null)
                    {
                        item.IsFavoritActive = true;
                        item.FavoriteImageSource = imageSourceActive;
                    }
                    else
                    {
                        item.IsFavoritActive = false;
                        item.FavoriteImageSource = imageSourceInactive;
                    }
                    liveGames.Add(item);
                });

                IsVisibleGameListView = true;
                IsVisibleNoGamesGrid = false;
                SetItems(liveGames);
            }
            else
            {
                IsVisibleGameListView = false;
                IsVisibleNoGamesGrid = true;
                this.lastGoalStatsService.Clear();
            }

            loadDataBlocker = false;
        }

        /// <summary>
        /// Each call starts a one-second timer. When RefreshIntervall is 3 and the count starts at
        /// 0, ticks one to three raise the count to 3, and tick four resets it and reloads, so a
        /// reload happens every fourth second. While loadDataBlocker is set, the count keeps
        /// rising, and the reload runs on the first tick after the load ends.
        /// </summary>
        private void AutoLoadGamesList()
        {
            int timer = ++autoReloadTimer;
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                // A timer started later takes over.
                if (timer != autoReloadTimer)
                    return false;

                if (AutoReloadisEnabled == false || App.NetworkError == true)
                {
                    AutoReloadisEnabled = false;
                    return false;
                }
                if (autoReloadCounter >= restConfig.RefreshIntervall && !loadDataBlocker)
                {
                    autoReloadCounter = 0;
                    // Not awaited: the tick returns at once, and loadDataBlocker keeps later ticks
                    // from starting a second load.
                    LoadGamesList();
                }
                else
                {
                    autoReloadCounter++;
                }
                return true; // return true to repeat counting, false to stop timer
            });
        }

        /// <summary>
        /// Sets the trial label, the purchase banner, the purchase state and the "livetip" topic
        /// from the trial window and the purchase expiry. A negative configured trial length is
        /// replaced by 59 minutes. If the expiry stamp is not within the window, nothing is
        /// changed.
        /// </summary>
        private void CheckTrialMode()
        {
            int trialModeInMinutes = Convert.ToInt32(AppService.DynamicConfig.TrialMode.time);
            if (trialModeInMinutes < 0)
            {
                trialModeInMinutes = 59;
            }

            // Premium users whose trial window has passed, or who are not on a trial, keep the
            // topic and see neither banner nor trial label.
            if (AppService.PurchaseSate == AppService.PurchaseStates.Premium
            && (AppService.TrialMode.TrialDateExpired.AddMinutes(trialModeInMinutes).ToLocalTime() <= DateTime.Now || AppService.TrialMode.IsTrial == false))
            {
                App.RegisterForTopic("livetip");
                IsVisiblePurchaseBanner = false;
                IsVisibleTrialMode = false;
                return;
            }

            TimeSpan timeDifference = AppService.TrialMode.TrialDateExpired.AddMinutes(trialModeInMinutes).ToLocalTime() - DateTime.Now;
            double minutes = timeDifference.TotalMinutes;


            // Time-zone conversion aside: with a 60-minute window and an expiry stamp 10 minutes
            // in the past, the difference is -10, which is below 60. That leaves about 50 minutes,
            // so the label reads 50. Convert.ToInt32 rounds, so 49.6 minutes also shows 50.
            if ((AppService.TrialMode.TrialDateExpired - DateTime.Now).TotalMinutes < trialModeInMinutes)
            {
                if (minutes > 1)
                {
                    App.RegisterForTopic("livetip");
                    IsVisiblePurchaseBanner = false;
                    IsVisibleTrialMode = true;
                    TrialModeLabel = TranslationTables.Translate("premiumLabelOverviewLabel").Replace("[[TRIALMINUTE]]", Convert.ToInt32(minutes).ToString());
                    return;
                }

                // With one minute or less left, the purchase banner replaces the trial label.
                IsVisiblePurchaseBanner = true;
                IsVisibleTrialMode = false;

                if (AppService.Purchase != null)
                {
                    // A stored purchase that has not yet expired keeps Premium and the topic, even
                    // though the banner was just made visible.
                    if (AppService.Purchase.PurchaseDateExpired.ToUniversalTime() > DateTime.UtcNow)
                    {
                        App.RegisterForTopic("livetip");
                        AppService.PurchaseSate = AppService.PurchaseStates.Premium;
                        return;
                    }
                }

                // Without a valid purchase, the state falls back to Light and the topic is
                // dropped.
                AppService.PurchaseSate = AppService.PurchaseStates.Light;
                App.DeRegisterForTopic("livetip");
                return;
            }
        }

        /// <summary>
        /// The flag is cleared before the fetch, so a failed fetch is not retried on the next
        /// appearance. The fetch and the alert run inside a task that is not awaited, so the
        /// surrounding catch only covers starting that task.
        /// </summary>
        protected void ShowInfobox()
        {
            try
            {
                App.CheckSystemMessage = false;
                Task.Run(async () =>
                {
                    var infobox = await qc.GetInfobox();
                    if (infobox.Show == true)
                    {
                        System.Text.StringBuilder msg = new System.Text.StringBuilder();
                        msg.Append(infobox.Text);
                        msg.Append(Environment.NewLine);

                        UserDialogs.Instance.Alert(msg.ToString(), infobox.Headline, "OK");
                    }
                });
            }
            catch (Exception ex)
            {
                Task.Run(() => { return AnalyticsService.Report(ex); });
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Virtual, so a derived page model can load a different game list; pair it with its own
        /// cacheKeyName.
        /// </summary>
        protected virtual async Task<List<GameItem>> RestService()
        {
            return await qc.GetLiveGames();
        }

        /// <summary>
        /// CheckTrialMode runs first, on every load. With internet access and a stale cache, the
        /// list comes from RestService: a non-empty result is cached, and an empty one clears the
        /// entry, both only when App.NetworkError is not set. With a valid cache, or with no
        /// internet, the cached JSON is used whatever its age, and an empty cache gives an empty
        /// list. On an exception, the method returns whatever list was assigned last.
        /// </summary>
        private async Task<List<GameItem>> LoadGameItems()
        {
            CheckTrialMode();

            List<GameItem> liveGameItems = new List<GameItem>();
            try
            {
                if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
                {
                    if (CacheManager.IsCacheValid(cacheKeyName, restConfig.CacheTimeLiveGames) == false)
                    {
                        liveGameItems = await RestService();

                        // A null result pushes the setup page with true as init data.
                        if (liveGameItems == null)
                        {
                            await this.CoreMethods.PushPageModel<SetupPageModel>(true);
                        }

                        if (!App.NetworkError)
                        {
                            if (liveGameItems.Count > 0)
                            {
                                CacheManager.SaveToCache(cacheKeyName, JsonConvert.SerializeObject(liveGameItems));
                            }
                            else
                            {
                                CacheManager.ClearCache(cacheKeyName);
                            }
                        }
                    }
                    else
                    {
                        var cacheResult = CacheManager.ReadFromCache(cacheKeyName);
                        if (cacheResult != string.Empty)
                        {
                            liveGameItems = JsonConvert.DeserializeObject<List<GameItem>>(cacheResult);
                        }
                        else
                        {
                            liveGameItems = new List<GameItem>();
                        }
                    }
                }
                else
                {
                    var cacheResult = CacheManager.ReadFromCache(cacheKeyName);
                    if (cacheResult != string.Empty)
                    {
                        liveGameItems = JsonConvert.DeserializeObject<List<GameItem>>(cacheResult);
                    }
                    else
                    {
                        liveGameItems = new List<GameItem>();
                    }
                }
            }
            catch (Exception ex)
            {
                Task.Run(() => { return AnalyticsService.Report(ex); });
                Console.WriteLine(ex.ToString());
            }
            return liveGameItems;
        }

        /// <summary>
        /// Only forwards the data returned from a popped page to the base class.
        /// </summary>
        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
        }

        /// <summary>
        /// Builds a five-tab container, selects the tab at the given index and makes it the main
        /// page, coloured from the application resources. On Android the combi-tip tab uses its own
        /// translated title. An index outside 0 to 4 throws at the Children lookup; the catch logs
        /// it, leaving the main page unchanged while App.TabbedNavigation already holds the new
        /// container.
        /// </summary>
        private void SetupPages(int tabpage)
        {
            try
            {
                var combitipTabPageTitle = TranslationTables.Translate("ComboTipTabPageTitle");
                if (Device.RuntimePlatform == Device.Android)
                {
                    combitipTabPageTitle = TranslationTables.Translate("ComboTipTabPageTitle_Android");
                }
                App.TabbedNavigation = new FreshMVVMPageColor.SpecialTabbedNavigationContainer();
                App.TabbedNavigation.AddTab<NextPageModel>(TranslationTables.Translate("UpcomingEventsTabPageTitle"), "UpcomingEventsTabIcon.png", null);
                App.TabbedNavigation.AddTab<CombiTip2PageModel>(combitipTabPageTitle, "MultiTip.png", null);
                App.TabbedNavigation.AddTab<LiveOverviewPageModel>(TranslationTables.Translate("LiveGameTabPageTitle"), "LiveTabIcon.png", null);
                App.TabbedNavigation.AddTab<FavoritPageModel>(TranslationTables.Translate("FavoritTabPageTitle"), "Favorit.png", null);
                App.TabbedNavigation.AddTab<HistoryOverviewPageModel>(TranslationTables.Translate("TipHistoryTabPageTitle"), "TipHistoryTabIcon.png", null);

                App.TabbedNavigation.SelectedItem = App.TabbedNavigation.Children[tabpage];

                Application.Current.MainPage = App.TabbedNavigation;
                App.TabbedNavigation.BarTextColor = ((Color)Application.Current.Resources["NavigationBarActiveTextColor"]);
                App.TabbedNavigation.BarBackgroundColor = ((Color)Application.Current.Resources["NavigationBarColor"]);
                App.TabbedNavigation.SelectedTabColor = ((Color)Application.Current.Resources["NavigationBarActiveTextColor"]);
                App.TabbedNavigation.UnselectedTabColor = ((Color)Application.Current.Resources["NavigationBarTextColor"]);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error creating Tab pages: " + ex.Message);
            }
        }
    }
}
