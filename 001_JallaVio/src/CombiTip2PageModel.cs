using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using JallaVio.Helper;
using JallaVio.Interfaces;
using JallaVio.Model;
using JallaVio.Model.REST;
using JallaVio.Model.REST.Config;
using JallaVio.Services;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JallaVio
{
    /// <summary>
    /// Page model for the combined-tip game list. Games load from the server or, when offline or
    /// the cache is still valid, from the cache stored under cacheKeyName. A one-second timer
    /// drives the auto reload and a second timer refreshes the badge counter.
    /// </summary>
    public class CombiTip2PageModel : BasePageModel
    {
        private readonly IDatabase databaseService;

        private readonly RestConfig restConfig = new RestConfig();

        protected readonly IRESTService RESTService;
        private readonly IUserDialogs userDialogService;
        protected readonly CacheManager CacheManager;

        private string
            _counter = string
                .Empty;

        private bool
            pullToReloadIsRefreshing //private Variable nimmt Wert des Pull To Relaods (PullToReloadIsRefreshing) als Lader auf
                { get; set; }

        private GameItem selectedGameItem;

        // Set once the badge found the session unusable and opened the setup page.
        private bool setupOpened;

        // The number of the newest auto reload timer; an older one stops on its next tick.
        private int autoReloadTimer;

        public CombiTip2PageModel(IDatabase database, IRESTService restService, IUserDialogs userDialogs,
            IFavoritService favoritService, IBillingService billingService, ILastGoalStatsService lastGoalStatsService,
            IMinuteStatsService minuteStatsService) : base(favoritService, billingService, restService,
            lastGoalStatsService, minuteStatsService)
        {
            databaseService = database;
            RESTService = restService;
            userDialogService = userDialogs;
            IsVisibleGameListView = true;
            IsVisibleNoGamesGrid = false;

            CacheManager = new CacheManager(database);
            // The cache is cleared on construction, so the first LoadGamesList always goes to the
            // server when the device is online.
            CacheManager.ClearCache(cacheKeyName);

            // The badge timer starts here and keeps running for as long as this page model lives.
            // It is not tied to the page being visible.
            AutoLoadCounter();
        }

        public bool PullToReloadIsRefreshing
        {
            get => pullToReloadIsRefreshing;
            set //wird beim Pull To Reload gesetzt für eine Bestätigung
            {
                pullToReloadIsRefreshing = value;
                RaisePropertyChanged("PullToReloadIsRefreshing");
            }
        }

        private bool autoReloadisEnabled { get; set; }

        public bool AutoReloadisEnabled
        {
            get => autoReloadisEnabled;
            set
            {
                autoReloadisEnabled = value;
                RaisePropertyChanged("AutoReloadisEnabled");
            }
        }

        private int autoReloadCounter { get; set; }

        public int AutoReloadCounter
        {
            get => autoReloadCounter;
            set
            {
                autoReloadCounter = value;
                RaisePropertyChanged("AutoReloadCounter");
            }
        }

        private bool isVisibleGameListView { get; set; }

        public bool IsVisibleGameListView
        {
            get => isVisibleGameListView;
            set
            {
                isVisibleGameListView = value;
                RaisePropertyChanged("IsVisibleGameListView");
            }
        }

        private bool isVisibleNoGamesGrid { get; set; }

        public bool IsVisibleNoGamesGrid
        {
            get => isVisibleNoGamesGrid;
            set
            {
                isVisibleNoGamesGrid = value;
                RaisePropertyChanged("IsVisibleNoGamesGrid");
            }
        }

        private bool isVisibleNoPurchase { get; set; }

        public bool IsVisibleNoPurchase
        {
            get => isVisibleNoPurchase;
            set
            {
                isVisibleNoPurchase = value;
                RaisePropertyChanged("IsVisibleNoPurchase");
            }
        }

        private bool isInitView { get; set; }

        public bool IsInitView
        {
            get => isInitView;
            set
            {
                isInitView = value;
                RaisePropertyChanged("IsInitView");
            }
        }

        public GameItem SelectedGameItem
        {
            get => selectedGameItem;
            set
            {
                selectedGameItem = value;
                RaisePropertyChanged("SelectedGameItem");

                // Selecting an item immediately opens its details. The subscription handler later
                // sets SelectedGameItem back to null so the same game can be picked again; the
                // null guard keeps that reset from navigating.
                if (value != null) GameSelected.Execute(selectedGameItem);
            }
        }

        public Command<GameItem> GameSelected //Methode startet die Game Details Ansicht mit den übergebenen Parametern
        {
            get
            {
                return new Command<GameItem>(async (selectedItem) =>
                {
                    try
                    {
                        await CoreMethods.PushPageModel<GameDetailPageModel>(selectedItem);
                    }
                    catch (Exception ex)
                    {
                        Task.Run(() => AnalyticsService.Report(ex));
                        Console.WriteLine("Error selecting game: " + ex.Message);
                    }
                });
            }
        }

        public Command
            PullToReloadCommand //Wird für den Pull To Reloade verwendet und führt die Methode LoadGamesList() aus
        {
            get
            {
                return new Command(async () =>
                {
                    // The refresh indicator is cleared after the try/catch, so it goes off even
                    // when loading throws. It also goes off without any load when there is no
                    // purchase.
                    PullToReloadIsRefreshing = true;

                    try
                    {
                        if (App.HasInAppPurchase)
                        {
                            // The loading dialog shown here is hidden at the end of LoadGamesList.
                            UserDialogs.Instance.ShowLoading("Loading...");
                            SendEvent("Autoreload", "ScreenName", "MultiCombi");
                            await LoadGamesList();
                        }
                    }
                    catch (Exception ex)
                    {
                        Task.Run(() => AnalyticsService.Report(ex));
                        Console.WriteLine(ex.ToString());
                    }


                    PullToReloadIsRefreshing = false;
                });
            }
        }

        public Command OpenSettingsCommand //Wird verwendet um in das Einstellungsmenü zu gelangen
        {
            get
            {
                return new Command(async () =>
                {
                    // Opening settings stops the auto reload timer, which checks this flag on its
                    // next tick and then ends itself.
                    AutoReloadisEnabled = false;

                    try
                    {
                        await CoreMethods.PushPageModel<SettingsPageModel>();
                    }
                    catch (Exception ex)
                    {
                        Task.Run(() => AnalyticsService.Report(ex));
                        Console.WriteLine("Error navigation to settings page: " + ex.Message);
                    }
                });
            }
        }

        public Command ReloadOverviewCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (App.HasInAppPurchase)
                    {
                        UserDialogs.Instance.ShowLoading("Loading...");
                        SendEvent("Autoreload", "ScreenName", "MultiCombi");
                        await LoadGamesList();
                    }
                });
            }
        }

        private string GetPushNotificationObjectValue(string key)
        {
            if (App.PushNotificationObjectDict.ContainsKey(key)) return App.PushNotificationObjectDict[key];

            return string.Empty;
        }

        protected string cacheKeyName { get; set; } = "MultiCheck";

        public string HeaderLabel { get; set; } = "";

        private void AutoLoadCounter() //Wird zu Beginn aufgerufen, wenn das Live Tip Screen im Memory ist
        {
            // BadgeRefreshIntervall is used as a number of seconds. A network error, or the setup
            // page opened below, stops the timer for good; nothing shown here restarts it.
            Device.StartTimer(new TimeSpan(0, 0, restConfig.BadgeRefreshIntervall), () =>
            {
                if (App.NetworkError || setupOpened) return false;

                // The fetch runs on a background task so the timer callback can return at once. A
                // null result is taken to mean the session is unusable, so the app navigates to
                // setup, once and on the main thread.
                Task.Run(async () =>
                {
                    var result = await RESTService.GetMultiCheckCounter();

                    if (result == null)
                    {
                        setupOpened = true;
                        Device.BeginInvokeOnMainThread(async () => await CoreMethods.PushPageModel<SetupPageModel>(true));
                    }
                    else
                        Counter = Convert.ToString(result.Counter);
                });

                // true keeps the timer running.
                return true; // return true to repeat counting, false to stop timer
            });
        }

        public string Counter
        {
            get => _counter;

            set //gibt den Counter (Anzahl der Frischen Druchsagen) zustück
            {
                // "0" is shown as an empty string so the badge hides when there are no new tips. A
                // null value would throw at Trim.
                if (!value.Trim().Equals("0"))
                    _counter = value;
                else
                    _counter = string.Empty;

                RaisePropertyChanged("Counter");
            }
        }

        protected override void SetItems(List<GameItem> items)
        {
            // All is used here only to run the callback on every item. Because the callback always
            // returns true, no item is skipped.
            items.All(c =>
            {
                c.DeltaStatsActive = lastGoalStatsService.check(c.Id);
                c.MinStatsActive = minuteStatsService.check(c.Id);
                c.MinStatsActiveMin = minuteStatsService.checkMin(c.Id);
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


            // Subscribing inside Init adds one handler each time Init runs for this instance.
            MessagingCenter.Subscribe<Application, string>(Application.Current,
                "LoadMultiCheck", (sender, value) => //entspricht Funktion, die MessageHub entspricht
            {
                // The handler hops to the main thread because it changes bound properties and
                // navigates.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    AutoReloadisEnabled = true;
                    App.LastMatchId = "";

                    try
                    {
                        App.CurrentGamePage =
                            App.CurrentPageForTemplateSelectorType.MultiCheck; //wird für teamplate selektor benötigt
                        if (App.HasInAppPurchase)
                        {
                            // The first load is awaited before the timer starts, so the timer's
                            // counter begins after data is already on screen.
                            await LoadGamesList();
                            AutoLoadGamesList();
                            IsInitView = true;
                        }
                        else
                        {
                            IsInitView = true;
                            UserDialogs.Instance.HideLoading();
                            await CoreMethods.PushPageModel<SubscriptionPageModel>(true);
                        }
                    }
                    catch (Exception ex)
                    {
                        Task.Run(() => AnalyticsService.Report(ex));
                        IsInitView = true;
                        UserDialogs.Instance.HideLoading();
                    }

                    SelectedGameItem = null;
                });
            });
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e) //View is Appering Methode
        {
            base.ViewIsAppearing(sender, e);

            // IsInitView is only true once the "LoadMultiCheck" message has been handled, so pages
            // that appear earlier do nothing here.
            if (!App.HasInAppPurchase && IsInitView)
            {
                UserDialogs.Instance.HideLoading();
                await CoreMethods.PushPageModel<SubscriptionPageModel>(true);
            }

            if (IsInitView && App.HasInAppPurchase)
            {
                AutoReloadisEnabled = true; //schalter für automatischen neu laden
                await LoadGamesList(); //lädt alle verfügbaren Spiele
                // Each appearance starts another one-second timer; the old one stops on its next
                // tick, as ViewIsDisappearing cleared the flag or this timer replaced it.
                AutoLoadGamesList();
            }

            SendEventScreeView("MultiCombi");
        }

        protected override void
            ViewIsDisappearing(object sender, EventArgs e) //View is Dissapearing verwendet um den AutoReloadTimer es zu setzen
        {
            AutoReloadisEnabled = false;
            // The backing field is set directly, so no change notification is raised for
            // AutoReloadCounter.
            autoReloadCounter = 0;
        }

        protected override
            async Task
            LoadGamesList() //Lädt alle verfügbaren Spiele über die Methode LoadGameitems. Wenn items keine Liste ist, zeige kein Spiel GUI an.
        {
            var items = await LoadGameItems();

            // A null or empty list both show the no-games grid. In that case the items from the
            // previous load are kept but hidden.
            if (items?.Count > 0)
            {
                IsVisibleGameListView = true;
                IsVisibleNoGamesGrid = false;
                SetItems(items);
            }
            else
            {
                IsVisibleGameListView = false;
                IsVisibleNoGamesGrid = true;
            }

            UserDialogs.Instance
                .HideLoading();
        }

        private void AutoLoadGamesList() //Wird Benutzt um automatisch die Live Daten zu laden
        {
            // With a one-second tick and RefreshIntervall = 30, a reload fires on every 31st tick,
            // because the counter counts 0 through 30 before it resets.
            int timer = ++autoReloadTimer;
            Device.StartTimer(new TimeSpan(0, 0, 1),
                () => //Zeitspanne vom 1 Sekunde. Ruft alle 1 Sekunde die folgende Methode auf
                {
                    // A timer started later takes over.
                    if (timer != autoReloadTimer)
                        return false;

                    //Wenn AutoReload false ist, Schaltet es den Timer aus.
                    if (!AutoReloadisEnabled || App.NetworkError)
                    {
                        // The flag is cleared on a network error too, so both the flag and the
                        // timer end up stopped.
                        AutoReloadisEnabled = false;
                        return false;
                    }

                    //RefreshIntervall aus Config. Ist autoReloadCounter größer gleich RefreshIntervall wird der counter auf 0 zurückgesetzt, und LoadGameList() aufgerufen
                    // ansonsten weiter zählen autoReloadCounter++. Schaltet den Timer wieder an.
                    if (autoReloadCounter >= restConfig.RefreshIntervall)
                    {
                        autoReloadCounter = 0;

                        // This call is not awaited. The timer keeps ticking while the load runs,
                        // and any fault in the task is not observed here.
                        LoadGamesList();
                    }
                    else
                    {
                        autoReloadCounter++;
                    }


                    return true; // return true to repeat counting, false to stop timer
                });
        }

        //Ruft eine REST API auf
        protected virtual async Task<List<GameItem>> RestService()
        {
            return await RESTService.GetMultiCheckGames();
        }

        //Ruft alle verfügbaren Spiele ab. Wenn ein Internetzugang vorhanden ist, laden die Daten vom Server. Wenn nicht, werden daten aus dem Cache geladen
        private async Task<List<GameItem>> LoadGameItems()
        {
            var liveGameItems = new List<GameItem>();

            try
            {
                // Only a full internet connection counts as online. Any weaker access state falls
                // back to reading the cache.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    if (!CacheManager.IsCacheValid(cacheKeyName, restConfig.CacheTimeLiveGames))
                    {
                        liveGameItems = await RestService();
                        
                        // After navigating to setup, execution continues. With a null list, the
                        // Count access below throws, and the exception ends up in the catch.
                        if (liveGameItems == null)
                            await CoreMethods.PushPageModel<SetupPageModel>(true);

                        if (!App
                            .NetworkError) //wenn daten versandt werden können, und eine antwort vom server kommen dann ...
                        {
                            // Only a non-empty result is cached. An empty result clears the cache
                            // so that stale games are not shown later.
                            if (liveGameItems.Count >
                                0) //falls in der Response vom Server die Spiele größer als 0 (null) sind
                                CacheManager.SaveToCache(cacheKeyName, JsonConvert.SerializeObject(liveGameItems));
                            else
                                CacheManager.ClearCache(
                                    cacheKeyName); //falls die antwort keine Spiele enttält (wenn es eigentlich spiele geben sollte)

                            Console.WriteLine("===============================");
                            Console.WriteLine("Live GameData from SERVER");
                            Console.WriteLine("===============================");
                        }
                        else
                        {
                            Console.WriteLine("===============================");
                            Console.WriteLine("NetworkError");
                            Console.WriteLine("===============================");
                        }
                    }
                    else
                    {
                        var jsonLiveGameData = CacheManager.ReadFromCache(cacheKeyName);
                        // An empty cache read gives an empty list, which LoadGamesList shows as
                        // the no-games grid.
                        if (jsonLiveGameData != string.Empty)
                            liveGameItems = JsonConvert.DeserializeObject<List<GameItem>>(jsonLiveGameData);
                        else
                            liveGameItems = new List<GameItem>();
                    }
                }
                else
                {
                    var jsonLiveGameData = CacheManager.ReadFromCache(cacheKeyName);
                    if (jsonLiveGameData != string.Empty)
                        liveGameItems = JsonConvert.DeserializeObject<List<GameItem>>(jsonLiveGameData);
                    else
                        liveGameItems = new List<GameItem>();
                }
            }
            catch (Exception ex)
            {
                Task.Run(() => AnalyticsService.Report(ex));
                Console.WriteLine(ex.ToString());
            }

            // On any exception, this returns the empty list created above or whatever had been
            // assigned before the failure.
            return liveGameItems;
        }
        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
        }
    }
}
