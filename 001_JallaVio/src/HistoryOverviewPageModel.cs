/*
 * Builds the history screen's list of games and groups it under today, yesterday and earlier
 * headings. LoadGameItems reads the games from the REST service when online and the cache entry is
 * stale. Otherwise it deserializes the cached JSON. LoadGamesList then turns each item's
 * epoch-second time into local time and inserts a heading item before the first game of each day
 * group. Loading starts from the message subscribed in Init, from ViewIsAppearing once IsInitView
 * is set, and from the two reload commands, each only when App.HasInAppPurchase is true; the
 * message handler and ViewIsAppearing push the subscription page when it is false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Acr.UserDialogs;
using JallaVio.Helper;
using JallaVio.Interfaces;
using JallaVio.Model.REST;
using JallaVio.Model.REST.Config;
using JallaVio.Services;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JallaVio
{
    public class HistoryOverviewPageModel : BasePageModel
    {
        readonly IDatabase databaseService;
        readonly IRESTService RESTService;
        readonly IUserDialogs userDialogService;
        readonly CacheManager CacheManager;

        /// <summary>
        /// Supplies CacheTimeHistoryGames, the lifetime that LoadGameItems passes to IsCacheValid.
        /// </summary>
        readonly RestConfig restConfig = new RestConfig();
        bool pullToReloadIsRefreshing { get; set; }
        /// <summary>
        /// Set to true when a pull-to-reload starts and back to false when it ends, also after a
        /// caught exception.
        /// </summary>
        public bool PullToReloadIsRefreshing
        {
            get
            {
                return this.pullToReloadIsRefreshing;
            }
            set
            {
                this.pullToReloadIsRefreshing = value;
                RaisePropertyChanged(nameof(PullToReloadIsRefreshing));
            }
        }

        bool isInitView { get; set; }
        /// <summary>
        /// Stays false until the first LoadHistoryGames message is handled in Init; until then
        /// ViewIsAppearing neither loads games nor pushes the subscription page.
        /// </summary>
        public bool IsInitView
        {
            get { return this.isInitView; }
            set
            {
                isInitView = value;
                RaisePropertyChanged(nameof(IsInitView));
            }
        }

        List<GameItem> items { get; set; }
        public List<GameItem> Items
        {
            get => items;
            set
            {
                // A null assignment is ignored and Items keeps its last list; when a load finds no
                // games, LoadGamesList leaves Items as it was and only swaps the visibility flags.
                if (value != null)
                {
                    items = value;
                    RaisePropertyChanged(nameof(Items));
                }
            }
        }

        /// <summary>
        /// Local midnight of the day the page model was created; it marks the start of "today", and
        /// one day earlier marks the start of "yesterday".
        /// </summary>
        public DateTime TimeStamp { set; get; } = DateTime.Now.Date;

        GameItem selectedGameItem;
        public GameItem SelectedGameItem
        {
            get => selectedGameItem;
            set
            {
                selectedGameItem = value;
                RaisePropertyChanged(nameof(SelectedGameItem));

                // A non-null selection at once runs the inherited GameSelected command with that
                // item; ViewIsAppearing resets the selection to null on each appearance.
                if (value != null)
                {
                    GameSelected.Execute(selectedGameItem);
                }
            }
        }

        /// <summary>
        /// Expression-bodied, so every read of the property builds a new Command.
        /// </summary>
        public Command PullToReloadCommand => new Command(async () =>
        {
            PullToReloadIsRefreshing = true;

            try
            {
                if (App.HasInAppPurchase)
                {
                    UserDialogs.Instance.ShowLoading("Loading...");
                    SendEvent("Autoreload", "ScreenName", "History");

                    await LoadGamesList();
                }
            }
            catch (Exception ex)
            {
                // The report runs on a task that is not awaited, so reporting does not hold up
                // resetting the refresh flag.
                Task.Run(() => AnalyticsService.Report(ex));
                Console.WriteLine(ex.ToString());
            }

            PullToReloadIsRefreshing = false;
        });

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
        /// Same load path as pull-to-reload, but it sets no refresh flag and catches no exceptions.
        /// </summary>
        public Command ReloadOverviewCommand => new Command(async () =>
        {
            if (App.HasInAppPurchase)
            {
                UserDialogs.Instance.ShowLoading("Loading...");
                SendEvent("Autoreload", "ScreenName", "History");

                await LoadGamesList();
            }
        });

        bool isVisibleGameListView { get; set; }
        public bool IsVisibleGameListView
        {
            get { return this.isVisibleGameListView; }
            set
            {
                isVisibleGameListView = value;
                RaisePropertyChanged(nameof(IsVisibleGameListView));
            }
        }
        bool isVisibleNoGamesGrid { get; set; }
        public bool IsVisibleNoGamesGrid
        {
            get { return this.isVisibleNoGamesGrid; }
            set
            {
                isVisibleNoGamesGrid = value;
                RaisePropertyChanged(nameof(IsVisibleNoGamesGrid));
            }
        }


        /// <summary>
        /// The favorit, billing and stats services are only passed on to the base class.
        /// </summary>
        public HistoryOverviewPageModel( IDatabase database, IRESTService restService, IUserDialogs userDialogs, IFavoritService favoritService, IBillingService billingService, ILastGoalStatsService lastGoalStatsService, IMinuteStatsService minuteStatsService)
                                         : base(favoritService, billingService, restService, lastGoalStatsService, minuteStatsService)
        {
            this.databaseService = database;
            this.RESTService = restService;
            this.userDialogService = userDialogs;

            // The list starts out visible and the no-games grid hidden until the first load
            // decides.
            IsVisibleGameListView = true;
            IsVisibleNoGamesGrid = false;

            CacheManager = new CacheManager(database);
            CacheManager.ClearCache(CacheStr.HistoryGames.ToString());
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // The handler runs on the main thread. With a purchase it loads the list and then sets
            // IsInitView. Without one it sets IsInitView first, hides the loading dialog and
            // pushes the subscription page.
            MessagingCenter.Subscribe<Application, string>(Application.Current, CacheStr.LoadHistoryGames.ToString(), (sender, value) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (App.HasInAppPurchase)
                    {
                        await LoadGamesList();
                        IsInitView = true;
                    }
                    else
                    {
                        IsInitView = true;
                        UserDialogs.Instance.HideLoading();
                        await CoreMethods.PushPageModel<SubscriptionPageModel>(true);
                    }
                });
            });
        }


        protected override async void  ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            SelectedGameItem = null;

            // Without a purchase nothing loads, because the second check below also needs
            // HasInAppPurchase.
            if (App.HasInAppPurchase == false && IsInitView)
            {
                UserDialogs.Instance.HideLoading();
                await CoreMethods.PushPageModel<SubscriptionPageModel>(true);
            }

            SendEventScreeView("History");

            if (App.HasInAppPurchase && IsInitView)
            {
                await LoadGamesList();
            } 
        }


        /// <summary>
        /// Rebuilds Items from LoadGameItems and adds heading entries, then toggles the list or
        /// no-games view and hides the loading dialog.
        /// </summary>
        async Task LoadGamesList()
        {
            var liveGameItemsWithHeader = new List<GameItem>();

            var items = await LoadGameItems();

            if (items?.Count > 0)
            {
                // item.Time counts seconds since 1970-01-01 UTC; a value of 86400, for example,
                // gives 1970-01-02 00:00 UTC before the conversion to local time.
                DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

                Calendar myCal = CultureInfo.InvariantCulture.Calendar;
                // Each flag lets its heading be inserted at most once, ahead of the first game in
                // its range, so headings follow the order in which the items arrive.
                bool today = true;
                bool yesterday = true;
                bool beforeyesterday = true;

                items.ForEach(item =>
                {
                    var gameDate = epoch.AddSeconds(Convert.ToDouble(item.Time)).ToLocalTime();
                    // Example: if TimeStamp is day D 00:00, YesterdayDate is D-1 00:00. A game at
                    // D 08:00 gives compareToToday 1 (today heading). A game at D-1 20:00 gives -1
                    // and 1 (yesterday heading). A game at D-3 gives -1 and -1 (before-yesterday
                    // heading). A game at exactly D-1 00:00 gives compareToYesterday 0 and gets no
                    // heading.
                    var YesterdayDate = myCal.AddDays(TimeStamp, -1);

                    // compareToToday is 1 only when the game is strictly after today's midnight; a
                    // game exactly at midnight gets neither the today nor the yesterday heading.
                    int compareToToday = DateTime.Compare(gameDate, TimeStamp);
                    int compareToYesterday = DateTime.Compare(gameDate, YesterdayDate);

                    // A fresh heading object for every item, though it is added only when one
                    // branch fires; the three conditions exclude each other, so one item is
                    // preceded by at most one heading.
                    var headgame = new GameItem();
                    // Gives every game item a reference to this page model.
                    item.Base = this;

                    // This Heading is shown at first time or when the day is changed
                    if (today && compareToToday == 1)
                    {
                        today = false;
                        headgame.ListViewHeadline = TranslationTables.Translate("HistoryHeadToday");
                        headgame.ShowListViewHeadline = true;
                        liveGameItemsWithHeader.Add(headgame);
                    }

                    if (yesterday && compareToToday == -1 && compareToYesterday == 1)
                    {
                        yesterday = false;
                        headgame.ListViewHeadline = TranslationTables.Translate("HistoryHeadYesterday");
                        headgame.ShowListViewHeadline = true;
                        liveGameItemsWithHeader.Add(headgame);
                    }

                    if (beforeyesterday && compareToToday == -1 && compareToYesterday == -1)
                    {
                        beforeyesterday = false;
                        headgame.ListViewHeadline = TranslationTables.Translate("HistoryHeadBeforeyesterday");
                        headgame.ShowListViewHeadline = true;
                        liveGameItemsWithHeader.Add(headgame);
                    }

                    liveGameItemsWithHeader.Add(item);
                });

                IsVisibleGameListView = true;
                IsVisibleNoGamesGrid = false;
                Items = liveGameItemsWithHeader;
            }
            else
            {
                IsVisibleGameListView = false;
                IsVisibleNoGamesGrid = true;
            }

            // Runs on both paths and closes the loading dialog that the commands opened.
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Exceptions are reported and swallowed; the method then returns whatever liveGameItems
        /// held, which is the empty list if the failure came before any assignment.
        /// </summary>
        async Task<List<GameItem>> LoadGameItems()
        {
            List<GameItem> liveGameItems = new List<GameItem>();

            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // The server is asked only when the cached entry is no longer valid for the
                    // configured time; otherwise the cache is used.
                    if (!CacheManager.IsCacheValid(CacheStr.HistoryGames.ToString(), restConfig.CacheTimeHistoryGames))
                    {
                        liveGameItems = await RESTService.GetHistoryGames();
                        // A null response opens the setup page; the null is still returned, but
                        // not cached.
                        if (liveGameItems == null)
                            await CoreMethods.PushPageModel<SetupPageModel>(true);

                        // Only a list received without a network error overwrites the cache, so a
                        // failed call keeps older cached data.
                        if (!App.NetworkError && liveGameItems != null)
                        {
                            CacheManager.SaveToCache(CacheStr.HistoryGames.ToString(), JsonConvert.SerializeObject(liveGameItems));
                            Console.WriteLine("===============================");
                            Console.WriteLine("History GameData from SERVER");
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
                        var gamesList = CacheManager.ReadFromCache(CacheStr.HistoryGames.ToString());
                        // An empty cache string gives an empty list and is not deserialized.
                        if (gamesList != string.Empty)
                            liveGameItems = JsonConvert.DeserializeObject<List<GameItem>>(gamesList);
                        else 
                            liveGameItems = new List<GameItem>();

                        Console.WriteLine("===============================");
                        Console.WriteLine("History GameData from CACHE");
                        Console.WriteLine("===============================");
                    }
                } 
                else
                {
                    // Offline, the cache is read whatever its age.
                    var gamesList = CacheManager.ReadFromCache(CacheStr.HistoryGames.ToString());
                    if (gamesList != string.Empty)
                        liveGameItems = JsonConvert.DeserializeObject<List<GameItem>>(gamesList);
                    else
                        liveGameItems = new List<GameItem>();
                    
                    Console.WriteLine("================================================");
                    Console.WriteLine("History GameData from CACHE (NO Internet connection");
                    Console.WriteLine("================================================");
                }
            }
            catch (Exception ex)
            {
                Task.Run(() => AnalyticsService.Report(ex));
                Console.WriteLine(ex.ToString());
            }

            return liveGameItems;
        }

        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
        }



        /// <summary>
        /// Names turned into strings with ToString: HistoryGames is the cache key and
        /// LoadHistoryGames is the MessagingCenter message name.
        /// </summary>
        enum CacheStr
        {
            HistoryGames,
            LoadHistoryGames
        }
    }
}
