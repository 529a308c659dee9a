/*
 * Builds the favourites page. It fetches the user's favourite games from the server, or from a
 * cache when offline or while the cached entry is still valid, and turns them into bound groups:
 * one per combination tip, plus one final group of single games. SetItems also deletes favourites
 * whose match ended more than 15 minutes before the check, through the favourite service. Loading
 * starts when the app sends the "LoadFavoritGames" message after Init has subscribed, and only if
 * there is an in-app purchase; without one the subscription page is pushed. A one-second timer
 * then reloads the list periodically until auto reload is switched off by leaving the page,
 * opening settings or a network error.
 */
using JallaVio.Helper;
using JallaVio.Interfaces;
using JallaVio.Model;
using JallaVio.Model.REST;
using JallaVio.Model.REST.Config;
using JallaVio.Services;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Acr.UserDialogs;


namespace JallaVio
{
    public class FavoritPageModel : BasePageModel
    {
        readonly IDatabase databaseService;
        protected readonly IRESTService RESTService;
        readonly IUserDialogs userDialogService;
        protected readonly CacheManager CacheManager;

        /// <summary>
        /// Moment the favourites are judged against. SetItems sets it once per run, so every game
        /// in one run is compared with the same time.
        /// </summary>
        public DateTime TimeStamp { get; set; } = DateTime.Now;

        private bool pullToReloadIsRefreshing { get; set; }
        public bool PullToReloadIsRefreshing
        {
            get => pullToReloadIsRefreshing;
            set 
            { 
                pullToReloadIsRefreshing = value;
                RaisePropertyChanged();
            }
        }

        private bool autoReloadisEnabled { get; set; }
        /// <summary>
        /// Gate for the auto reload timer. It is set true on each LoadFavoritGames message and
        /// false when the page disappears, when settings open or when the timer sees a network
        /// error. The timer ends on the first tick that finds it false.
        /// </summary>
        public bool AutoReloadisEnabled
        {
            get => autoReloadisEnabled;
            set
            {
                autoReloadisEnabled = value;
                RaisePropertyChanged();
            }
        }

        // The number of the newest auto reload timer; an older one stops on its next tick.
        private int autoReloadTimer;

        private int autoReloadCounter { get; set; }
        /// <summary>
        /// Seconds counted by the timer since the last automatic reload. It is reset to 0 when a
        /// reload fires and when the page disappears.
        /// </summary>
        public int AutoReloadCounter
        {
            get => autoReloadCounter;
            set
            {
                autoReloadCounter = value;
                RaisePropertyChanged();
            }
        }


        private bool isVisibleGameListView { get; set; }
        /// <summary>
        /// Set as a pair with IsVisibleNoGamesGrid by LoadGamesList, so exactly one of the list and
        /// the "no games" grid is shown after a load.
        /// </summary>
        public bool IsVisibleGameListView
        {
            get => isVisibleGameListView;
            set
            {
                isVisibleGameListView = value;
                RaisePropertyChanged();
            }
        }

        private bool isVisibleNoGamesGrid { get; set; }
        public bool IsVisibleNoGamesGrid
        {
            get => isVisibleNoGamesGrid;
            set
            {
                isVisibleNoGamesGrid = value;
                RaisePropertyChanged();
            }
        }

        private bool isVisibleNoPurchase { get; set; }
        /// <summary>
        /// In the code here it is only ever cleared, when a LoadFavoritGames message arrives and a
        /// purchase exists.
        /// </summary>
        public bool IsVisibleNoPurchase
        {
            get => isVisibleNoPurchase;
            set
            {
                isVisibleNoPurchase = value;
                RaisePropertyChanged();
            }
        }

        public string HeaderLabel { get; set; } = "";

        /// <summary>
        /// Key under which CacheManager stores the serialized server list. It is protected and
        /// settable, so a derived page can use its own key. The constructor clears the entry under
        /// whatever value the key holds at that point.
        /// </summary>
        protected string cacheKeyName { get; set; } = "FavoritGames";

        private GameItem selectedGameItem;

        /// <summary>
        /// Setting a non-null item opens its detail page through GameSelected. Setting null only
        /// clears the selection; ViewIsAppearing does this each time the page shows.
        /// </summary>
        public GameItem SelectedGameItem
        {
            get => selectedGameItem;
            set
            {
                selectedGameItem = value;
                RaisePropertyChanged();
                if (value != null)
                {
                    GameSelected.Execute(selectedGameItem);
                }
            }
        }

        /// <summary>
        /// Supplies RefreshIntervall for the auto reload timer and CacheTimeLiveGames, the period
        /// passed to the cache validity check.
        /// </summary>
        readonly RestConfig restConfig = new RestConfig();

        string checkPurchaseDate { get; set; } = "";


        /// <summary>
        /// A new command is built on every read of this property. It pushes the detail page with
        /// the chosen GameItem as init data. A navigation failure is reported to analytics on a
        /// background task and logged, not rethrown.
        /// </summary>
        public Command<GameItem> GameSelected
        {
            get
            {
                return new Command<GameItem>(async (GameItem selectedItem) =>
                {
                    try
                    {
                        await CoreMethods.PushPageModel<GameDetailPageModel>(selectedItem, false, true);
                    }
                    catch (Exception ex)
                    {
                        _ = Task.Run(() => AnalyticsService.Report(ex));
                        System.Console.WriteLine("Error selecting game: " + ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Reloads only when the app has an in-app purchase; otherwise the refresh spinner just
        /// turns off again. LoadGamesList hides the loading dialog shown here. An exception is
        /// reported and logged before the spinner is reset.
        /// </summary>
        public Command PullToReloadCommand
        {
            get
            {
                return new Command(async () =>
                {
                    PullToReloadIsRefreshing = true;
                    try
                    {
                        if (App.HasInAppPurchase)
                        {
                            UserDialogs.Instance.ShowLoading("Loading...");
                            SendEvent("Autoreload", "ScreenName", "Favorits");
                            await LoadGamesList();

                        }
                    }
                    catch (Exception ex)
                    {
                        _ = Task.Run(() => AnalyticsService.Report(ex));
                        Console.WriteLine(ex.ToString());
                    }
                    PullToReloadIsRefreshing = false;
                });
            }
        }

        /// <summary>
        /// Auto reload is switched off before navigating, so the running timer stops on its next
        /// tick while settings are open. The next LoadFavoritGames message turns it on again.
        /// </summary>
        public Command OpenSettingsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    AutoReloadisEnabled = false;
                    try
                    {
                      
                        await CoreMethods.PushPageModel<SettingsPageModel>(null, false, true);
                    }
                    catch (Exception ex)
                    {
                        _ = Task.Run(() => AnalyticsService.Report(ex));
                        System.Console.WriteLine("Error navigation to settings page: " + ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Same load as PullToReloadCommand, but without the refresh indicator and without its own
        /// exception handling.
        /// </summary>
        public Command ReloadOverviewCommand
        {
            get
            {
                return new Command(async () =>
                {
                        // Abo modell prüfen
                        if (App.HasInAppPurchase)
                        {
                            UserDialogs.Instance.ShowLoading("Loading...");
                            SendEvent("Autoreload", "ScreenName", "Favorits");
                            await LoadGamesList();
                        }
                });
            }
        }

        // Datenliste für die Binding Ansicht
        List<FavoritGameListModel> _favoritGameList { get; set; }
        /// <summary>
        /// A null assignment is ignored, so the previous groups stay bound. SetItems assigns here
        /// as its last step.
        /// </summary>
        public List<FavoritGameListModel> FavoritGameListList
        {
            get => _favoritGameList;
            set
            {
                if (value != null)
                {
                    _favoritGameList = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// The page starts with the list shown and the "no games" grid hidden until the first load
        /// decides between them. The cache entry under cacheKeyName is cleared each time a page
        /// model is created.
        /// </summary>
        public FavoritPageModel(
            IDatabase database,
            IRESTService restService,
            IUserDialogs userDialogs,
            IFavoritService favoritService, 
            IBillingService billingService,
            ILastGoalStatsService lastGoalStatsService,
            IMinuteStatsService minuteStatsService
            ) : base( favoritService,  billingService, restService,lastGoalStatsService,minuteStatsService)
        {
            databaseService = database; 
            RESTService = restService;
            userDialogService = userDialogs;

            IsVisibleGameListView = true;
            IsVisibleNoGamesGrid = false;

            CacheManager = new CacheManager(database);
            CacheManager.ClearCache(cacheKeyName);

            this.favoritService = favoritService;
        }


        /// <summary>
        /// Rebuilds the bound groups from the server list. There is one group per combination tip
        /// that still has a running or recent match, then one group of single favourites, which is
        /// always added last even when empty. Each game is marked for the favourite template:
        /// delete text, saved score, stats flags and the Base back-reference. A match counts as
        /// expired once MatchFinishedDate plus 15 minutes lies before TimeStamp; a game without
        /// that date never expires.
        /// </summary>
        protected override void SetItems(List<GameItem> gameItems)
        {
            try
            {
                // Neue Favoritenliste
                var favoritGroups = new List<FavoritGameListModel>();

                // Neues FavoritenModell
                var FavModel = new FavoritGameListModel();

                // Each combination is a list of entries whose key is matched against GameItem.Id;
                // a single favourite is one such entry. A copy, as expired ones are deleted from
                // the stored list while this one is walked.
                var combis = new List<List<FavoritItem>>(this.favoritService.GetCombiGames());
                var singles = this.favoritService.GetSingleGames();

                // Expired single ids are collected here and deleted only after the walk over
                // singles has finished.
                List<string> gameIdListToDelete = new List<string>();

                // Sortieren neu -> alt
                singles.Sort((a, b) =>   b.createDate.CompareTo(a.createDate) );

                // The invariant calendar is used only to add the 15-minute grace period to a
                // finish time.
                var myCal = CultureInfo.InvariantCulture.Calendar; 

                // The combinations and the singles are checked against the current time.
                TimeStamp = DateTime.Now;

                // Kombitipps
                int index = 0;
                // index is both the header number (index + 1) and the id passed to DelCombiGames
                // and stored as CombiTipId: the position in the stored list, so it goes up only
                // for a kept combination.
                combis.ForEach((combi) =>
                {
                    // Each combination gets its own group. The header number is the position among
                    // the kept combinations; for example, the third kept one is titled with the
                    // translated prefix followed by 3.
                    FavModel = new FavoritGameListModel();

                    FavModel.Header = TranslationTables.Translate("FavoritHeadlineKombi") + (index + 1);
                    int CountFinishedMatches = 0;
                    int CountMatches = 0;
                    combi.ForEach((item) =>
                    {
                       // 0 means the match is still running, so a game without a finish date never
                       // counts as finished.
                       int Result = 0;

                       // The serialize/deserialize round trip makes a separate GameItem per
                       // combination, since the same game can sit in several combinations and
                       // CombiTipId and the saved score differ per entry. A key not found in the
                       // server list serializes as null, deserializes as null again, and the entry
                       // is skipped.
                       var model = JsonConvert.DeserializeObject<GameItem>(JsonConvert.SerializeObject(gameItems.Find((game) => game.Id == item.key)));

                       if (model != null)
                       {
                            CountMatches += 1;
                            if (model.MatchFinishedDate != null)
                            {
                                var fmd = DateTime.Parse(model.MatchFinishedDate);
                                var sumFmd = myCal.AddMinutes(fmd, 15);
                                // Example: a match finished at 20:00 has its grace end at 20:15.
                                // At 20:16 Compare is negative and the match counts as finished;
                                // at exactly 20:15 it is 0 and the match still counts as running.
                                Result = DateTime.Compare(sumFmd, TimeStamp);
                            }
                            if (Result < 0)
                            {
                                CountFinishedMatches += 1;
                            }

                            // Check Delta List for Active
                            model.DeltaStatsActive = lastGoalStatsService.check(model.Id);
                            // Tektz im Favoriten Lösch button setzen
                            model.MenuItemText = TranslationTables.Translate("FavoritDelete");
                            model.IsFavoritViewModel = true;
                            model.IsGameModel = false;
                            // CombiTipId is the same position-based id that DelCombiGames takes;
                            // single games use -1 instead.
                            model.CombiTipId = index;
                            model.Base = this;

                            model.FavoritScoreSaved = item.scoreSaved;
                            model.FavoritScoreSavedVisible = true;
                            model.FavoritIconVisible = false;
                            // Check Delta List for Active
                            model.MinStatsActive =  minuteStatsService.check(model.Id);
                            model.MinStatsActiveMin =  minuteStatsService.checkMin(model.Id);

                            // Spiel zum Model hinzufügen
                            FavModel.Games.Add(model);

                       }
                    });
                    // A combination stays while at least one of its found games is unfinished. It
                    // is deleted from storage when all found games are finished, and also when
                    // none of its games is in the server list, since 0 < 0 is false.
                    if (CountFinishedMatches < CountMatches) {
                       // Neues Favoriten Model zur Favoritenliste hinzufügen
                       favoritGroups.Add(FavModel);
                       index++;
                    }
                    else
                    {
                       this.favoritService.DelCombiGames(index);
                    }
                });
                // einmalige Spiele
                FavModel = new FavoritGameListModel();
                FavModel.Header = TranslationTables.Translate("FavoritHeadline");

                singles.ForEach((item) =>
                {
                    // FindLast takes the last server entry with this id if the id appears more
                    // than once. The server GameItem itself is marked here, not a copy.
                    var gameItem = gameItems.FindLast((game) => game.Id == item.key);

                    // A single whose key is missing from the server list is neither shown nor
                    // deleted, so it stays stored.
                    if (gameItem != null)
                    {
                        // Starts at 1 (kept), so a game without a finish date stays. At the exact
                        // grace end Compare gives 0 and the game is still kept, matching the
                        // combination rule.
                        int Result = 1;
                        if (gameItem.MatchFinishedDate != null )
                        {
                            var fmd = DateTime.Parse(gameItem.MatchFinishedDate);
                            var sumFmd = myCal.AddMinutes(fmd, 15);
                            Result = DateTime.Compare(sumFmd, TimeStamp);
                        }
                        if (Result >= 0)
                        {
                            // Hide Delta Stats Button if Last Delta !<= 0
                            gameItem.DeltaStatsActive = lastGoalStatsService.check(gameItem.Id);

                            // Hide Delta Stats Button if Last Delta !<= 0
                            gameItem.MinStatsActive = minuteStatsService.check(gameItem.Id);
                            gameItem.MinStatsActiveMin = minuteStatsService.checkMin(gameItem.Id);

                            // Tektz im Favoriten Lösch button setzen
                            gameItem.MenuItemText = TranslationTables.Translate("FavoritDelete");

                            gameItem.IsFavoritViewModel = true;
                            // -1 marks a single favourite, apart from the combination ids, which
                            // start at 0.
                            gameItem.CombiTipId = -1;

                            gameItem.IsGameModel = false;
							gameItem.Base = this;

                            gameItem.FavoritScoreSaved = item.scoreSaved;
                            gameItem.FavoritScoreSavedVisible = true;
                            gameItem.FavoritIconVisible = false;


                            FavModel.Games.Add(gameItem);
                        }
                        else
                        {
                            // Dieses Spiel liegt zu lange in der Vergangenheit und sollte nicht mehr angzeigt werden
                            gameIdListToDelete.Add(gameItem.Id);
                        }
                    }
                });
                // Neues FavoritenModell zur Favoritenliste ein mal hinzufügen
                gameIdListToDelete.ForEach((item) =>
                {
                    this.favoritService.DelSingleGame(item);
                });
                favoritGroups.Add(FavModel);


                // Zuweisen der Favoritenliste
                FavoritGameListList = favoritGroups;

                // A change notification is raised under the name SetItems after the new groups are
                // assigned.
                RaisePropertyChanged("SetItems");
			
            }
            catch (Exception ex)
            {
                // An exception leaves the previously bound groups in place, while deletions
                // already made before it stay made.
                _ = Task.Run(() => AnalyticsService.Report(ex));
                System.Console.WriteLine(ex);
            }
        }


        /// <summary>
        /// Subscribes to the app-wide LoadFavoritGames message. Every message re-runs the handler
        /// on the main thread, because it sets bound properties and navigates. Each run re-enables
        /// auto reload, resets App.LastMatchId and marks the favourites page as current before
        /// checking the purchase.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);

            MessagingCenter.Subscribe<Xamarin.Forms.Application, string>(Xamarin.Forms.Application.Current, "LoadFavoritGames", (sender, value) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    AutoReloadisEnabled = true;
                    App.LastMatchId = "";
                    try
                    {
                        // Abo modell prüfen
                        App.CurrentGamePage = App.CurrentPageForTemplateSelectorType.Favorit;

                        if (App.HasInAppPurchase)
                        {
                            IsVisibleNoPurchase = false;

                            App.InitRegisterForTopic();

                            UserDialogs.Instance.HideLoading();
                            // Spiele bei Init Laden und die Seite initialisieren
                            await LoadGamesList();
                            // Auto reload starts only after the first load has finished. A later
                            // message starts another timer, and this one then ends.
                            AutoLoadGamesList();
                        }
                        else
                        {
                            // Nein. Keine Berechtigung zum Laden der Favoriten Ansicht, Weiter zum Abschluss
                            await CoreMethods.PushPageModel<SubscriptionPageModel>(true);
                        }
                    }
                    catch (Exception ex)
                    {
                        _ = Task.Run(() => AnalyticsService.Report(ex));
                        System.Console.WriteLine(ex.ToString());
                    }
                });
            }, null);
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Clears the selection each time the page shows; the null check in the setter keeps
            // this from navigating.
            SelectedGameItem = null;
            SendEventScreeView("Favorits");
        }


        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            // The timer stops on its next tick. The counter is reset through the field, so no
            // change notification is raised, and the base Items list is emptied.
            AutoReloadisEnabled = false;
            autoReloadCounter = 0;
            Items = new List<GameItem>();
        }


        /// <summary>
        /// Fetches the list and switches between the game list and the "no games" grid. A null
        /// result counts as empty, since null &gt; 0 is false. The loading dialog is hidden in
        /// every case, and the commands that show it rely on this.
        /// </summary>
        protected override async Task LoadGamesList()
        {

            var liveGamesItems = await LoadGameItems();

            if (liveGamesItems?.Count > 0)
            {
                IsVisibleGameListView = true;
                IsVisibleNoGamesGrid = false;
                SetItems(liveGamesItems);
            }
            else
            {
                IsVisibleGameListView = false;
                IsVisibleNoGamesGrid = true;
            }
            UserDialogs.Instance.HideLoading();
        }

        private void AutoLoadGamesList()
        {
            int timer = ++autoReloadTimer;
            // Ticks once a second. The counter climbs to RefreshIntervall and the following tick
            // reloads. With RefreshIntervall 30, ticks 1 to 30 raise the counter from 0 to 30 and
            // tick 31 resets it and reloads, so a reload comes every 31 seconds.
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                // A timer started later takes over.
                if (timer != autoReloadTimer)
                    return false;

                // Disabled auto reload or a network error ends the timer. AutoReloadisEnabled then
                // stays false until the next LoadFavoritGames message.
                if (!AutoReloadisEnabled || App.NetworkError)
                {
                    AutoReloadisEnabled = false;
                    return false;
                }
                if (autoReloadCounter >= restConfig.RefreshIntervall)
                {
                    autoReloadCounter = 0;
                    // The load is started without awaiting it, so the tick returns at once and a
                    // slow load does not hold up later ticks.
                    LoadGamesList();
                }
                else
                {
                    autoReloadCounter++;
                }

                return true;
            });
        }

        /// <summary>
        /// Virtual source of the server list: it posts the favourites request JSON built by the
        /// favourite service. A derived page can replace it, together with cacheKeyName.
        /// </summary>
        protected virtual async Task<List<GameItem>> RestService()
        {
            return await RESTService.GetFavoritGames(favoritService.GetRequestJsonString());
        }

        /// <summary>
        /// Chooses between server and cache. The server is asked only with internet access and a
        /// failed cache check; otherwise the cached JSON is used, and an empty string means an
        /// empty list. On an exception, the list held so far is returned, which is an empty one if
        /// the failure came before any data was read.
        /// </summary>
        private async Task<List<GameItem>> LoadGameItems()
        {
            List<GameItem> liveGameItems = new List<GameItem>();
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    if (!CacheManager.IsCacheValid(cacheKeyName, restConfig.CacheTimeLiveGames))
                    {
                        liveGameItems = await RestService();

                        // A null server result opens the setup page. Null is still returned, and
                        // LoadGamesList treats it as empty.
                        if (liveGameItems == null)
                        {
                            await CoreMethods.PushPageModel<SetupPageModel>(true);
                        }

                        // only save to cache if there's no network error
                        if (!App.NetworkError)
                        {
                            // An empty or missing server result clears the cache, so an old list
                            // is not served again later.
                            if (liveGameItems?.Count > 0)
                            {
                                CacheManager.SaveToCache(cacheKeyName, JsonConvert.SerializeObject(liveGameItems));
                            }
                            else
                            {
                                CacheManager.ClearCache(cacheKeyName);
                            }
                            System.Console.WriteLine("===============================");
                            System.Console.WriteLine("Live GameData from SERVER");
                            System.Console.WriteLine("===============================");
                        }
                        else
                        {
                            // After a network error, the cache is left as it was.
                            System.Console.WriteLine("===============================");
                            System.Console.WriteLine("NetworkError");
                            System.Console.WriteLine("===============================");
                        }
                    }
                    else
                    {
                        
                        // While the cache check with CacheTimeLiveGames passes, the stored JSON is
                        // used and no request is sent.
                        var cashedData = CacheManager.ReadFromCache(cacheKeyName);
                        if (cashedData != string.Empty)
                        {
                            liveGameItems = JsonConvert.DeserializeObject<List<GameItem>>(cashedData);
                        }
                        else
                        {
                            liveGameItems = new List<GameItem>();
                        }
                        System.Console.WriteLine("===============================");
                        System.Console.WriteLine("Live GameData from CACHE");
                        System.Console.WriteLine("===============================");
                    }
                }
                else
                {

                    // Offline, the cache is read without any validity check, whatever its age.
                    var cashedData = CacheManager.ReadFromCache(cacheKeyName);
                    if (cashedData != string.Empty)
                    {
                        liveGameItems = JsonConvert.DeserializeObject<List<GameItem>>(cashedData);
                    }
                    else
                    {
                        liveGameItems = new List<GameItem>();
                    }
                    System.Console.WriteLine("================================================");
                    System.Console.WriteLine("Live GameData from CACHE (NO Internet connection");
                    System.Console.WriteLine("================================================");
                }
            }
            catch (Exception ex)
            {
                _ = Task.Run(() => AnalyticsService.Report(ex));
                Console.WriteLine(ex.ToString());
            }

            return liveGameItems;
        }
                

        public override void ReverseInit(object returnedData)
        {
            // Data returned by a popped page is passed to the base class only.
            base.ReverseInit(returnedData);
        }
    }
}
