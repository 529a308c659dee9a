/*
 * Lets the user search live games by team name or league name, then list the games for one chosen
 * name. LoadGamesList turns the typed SearchString into a deduplicated list of matching names
 * (Filtered). Selecting a name sets SelectedGameItem, which runs LoadFilteredGamesList to show the
 * matching games with favourite markers. Both loads read from LoadGameItems, which uses REST data
 * or a cached JSON copy stored under cacheKeyName. Which tab is active (TabTeamVisible) decides
 * whether team or league names are matched. Four visibility flags choose which view is shown, and
 * each load sets all of them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Input;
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
    public class SearchPageModel : BasePageModel
    {
        private readonly IDatabase databaseService;
        protected readonly IRESTService RESTService;
        /// <summary>
        /// This wraps the injected database. The constructor clears this page's entry, so the first
        /// load in a new page model cannot reuse earlier cached data.
        /// </summary>
        protected readonly CacheManager CacheManager;
        protected string cacheKeyName { get; set; } = "SearchPage";

        public ICommand SearchChangeCommand { get; set; }
        /// <summary>
        /// The Invisible/Visible flags of each tab are set together as opposites, both in the
        /// constructor and in the tab switch methods.
        /// </summary>
        bool tabTeamInvisible { get; set; } = false;
        public bool TabTeamInvisible
        {
            get { return tabTeamInvisible; }
            set
            {
                tabTeamInvisible = value;
                RaisePropertyChanged(nameof(TabTeamInvisible));
            }
        }
        bool tabLeagueInvisible { get; set; } = false;
        public bool TabLeagueInvisible
        {
            get { return tabLeagueInvisible; }
            set
            {
                tabLeagueInvisible = value;
                RaisePropertyChanged(nameof(TabLeagueInvisible));
            }
        }
        bool tabTeamVisible { get; set; } = false;
        public bool TabTeamVisible
        {
            get { return tabTeamVisible; }
            set
            {
                tabTeamVisible = value;
                RaisePropertyChanged(nameof(TabTeamVisible));
            }
        }
        bool tabLeagueVisible { get; set; } = false;
        public bool TabLeagueVisible
        {
            get { return tabLeagueVisible; }
            set
            {
                tabLeagueVisible = value;
                RaisePropertyChanged(nameof(TabLeagueVisible));
            }
        }
        /// <summary>
        /// Of the four flags IsVisibleGameListView, IsVisibleNoGamesGrid, IsVisibleFilteredListView
        /// and IsVisibleNoFilteredListView, each load sets exactly one to true.
        /// </summary>
        bool isVisibleGameListView { get; set; } = false;
        public bool IsVisibleGameListView
        {
            get { return isVisibleGameListView; }
            set
            {
                isVisibleGameListView = value;
                RaisePropertyChanged(nameof(IsVisibleGameListView));
            }
        }
        bool isVisibleNoGamesGrid { get; set; } = false;
        public bool IsVisibleNoGamesGrid
        {
            get { return isVisibleNoGamesGrid; }
            set
            {
                isVisibleNoGamesGrid = value;
                RaisePropertyChanged(nameof(IsVisibleNoGamesGrid));
            }
        }
        bool isVisibleFilteredListView { get; set; } = false;
        public bool IsVisibleFilteredListView
        {
            get { return isVisibleFilteredListView; }
            set
            {
                isVisibleFilteredListView = value;
                RaisePropertyChanged(nameof(IsVisibleFilteredListView));
            }
        }
        bool isVisibleNoFilteredListView { get; set; } = false;
        public bool IsVisibleNoFilteredListView
        {
            get { return isVisibleNoFilteredListView; }
            set
            {
                isVisibleNoFilteredListView = value;
                RaisePropertyChanged(nameof(IsVisibleNoFilteredListView));
            }
        }
        String searchString { get; set; }
        /// <summary>
        /// This is the text LoadGamesList matches against. It is set by SearchText once three
        /// characters are reached, and by SearchCommand.
        /// </summary>
        public String SearchString
        {
            get { return searchString; }
            set
            {
                searchString = value;
                RaisePropertyChanged(nameof(SearchString));
            }
        }
        String searchTextColor { get; set; }
        public String SearchTextColor
        {
            get { return searchTextColor; }
            set
            {
                searchTextColor = value;
                RaisePropertyChanged(nameof(SearchTextColor));
            }
        }
        /// <summary>
        /// Each get creates a new Command instance. Navigation errors are reported and logged
        /// instead of being thrown.
        /// </summary>
        public Command OpenSettingsCommand
        {
            get
            {
                return new Command(async () =>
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
            }
        }
        public Command CloseSearchCommand
        {
            get
            {
                return new Command(async () =>
                {
                      try
                    {
                        await CoreMethods.PopPageModel(false, true);
                    }
                    catch (Exception ex)
                    {
                        Task.Run(() => AnalyticsService.Report(ex));
                        Console.WriteLine("Error navigation to liveoverview page: " + ex.Message);
                    }
                });
            }
        }

        public Command SearchCommand
        {
            get
            {
                return new Command<string>(
                        async (string text) => {
                            try
                            {
                                // Without an in-app purchase the command does nothing and shows no
                                // message.
                                if (App.HasInAppPurchase)
                                {
                                    SearchString = text;
                                    await LoadGamesList();
                                }
                            }
                            catch (Exception ex)
                            {
                                Task.Run(() => AnalyticsService.Report(ex));
                                Console.WriteLine(ex.ToString());
                            }
                        });
            }
        }

        bool pullToReloadIsRefreshing;
        public bool PullToReloadIsRefreshing
        {
            get => pullToReloadIsRefreshing;
            set
            {
                pullToReloadIsRefreshing = value;
                RaisePropertyChanged(nameof(PullToReloadIsRefreshing));
            }
        }

        /// <summary>
        /// Reloads the games of the chosen team or league, for subscribers.
        /// </summary>
        public Command PullToReloadCommand => new Command(async () =>
        {
            // The refreshing flag is cleared after the awaited load, or right away when there is
            // no purchase or no selected item.
            PullToReloadIsRefreshing = true;
            if (App.HasInAppPurchase && !string.IsNullOrEmpty(SelectedGameItem))
            {
                await LoadFilteredGamesList(SelectedGameItem);
            }
            PullToReloadIsRefreshing = false;
        });

        public Command<string> FilterSelected
        {
            get
            {
                return new Command<string>(
                    async (string selectedItem) =>
                    {
                        try
                        {
                            Console.WriteLine("selectedItem {0}", selectedItem);

                            // Errors from the load are reported to analytics and logged, so the
                            // command never throws.
                            await LoadFilteredGamesList(selectedItem);
                        }
                        catch (Exception ex)
                        {
                            Task.Run(() => AnalyticsService.Report(ex));
                            Console.WriteLine("Error selecting game: " + ex.Message);
                        }
                    });
            }
        }

        public string SearchText
        {
            get => searchText;
            set
            {
                searchText = value;
                RaisePropertyChanged(nameof(SearchText));
                // With three or more characters the search starts: "ab" is only stored, "abc"
                // triggers a load. The load is not awaited, and this path does not check for an
                // in-app purchase.
                if (value != null && value.Length >= 3)
                {
                    SearchString = value;
                    LoadGamesList();
                }
            }
        }

        public Command TabTeamCommand
        {
            get
            {
                return new Command(
                        async () =>
                        {
                            await ChangeTeamSearch();
                        });
            }
        }

        public Command TabLeagueCommand
        {
            get
            {
                return new Command(
                        async () =>
                        {
                            await ChangeLeagueSearch();
                        });
            }
        }

        public string SelectedGameItem
        {
            get => selectedGameItem;
            set
            {
                selectedGameItem = value;
                RaisePropertyChanged(nameof(SelectedGameItem));
                // A null value is ignored, so clearing the selection does not reload. On iOS the
                // keyboard is hidden first, then FilterSelected loads the games for the chosen
                // name.
                if (value != null)
                {
                    if(Device.RuntimePlatform == Device.iOS) {
						DependencyService.Get<Interfaces.IKeyboardHelper>().HideKeyboard();
					}
                    FilterSelected.Execute(selectedGameItem);
                }
            }
        }

        /// <summary>
        /// This supplies CacheTimeLiveGames, the cache validity period used by LoadGameItems.
        /// </summary>
        private readonly RestConfig restConfig = new RestConfig();
        private string searchText;
        private string selectedGameItem;

        public SearchPageModel(IDatabase database, IRESTService restService, IFavoritService favoritService, JallaVio.Services.IBillingService billingService, ILastGoalStatsService lastGoalStatsService, IMinuteStatsService minuteStatsService
        ) : base(favoritService, billingService, restService, lastGoalStatsService, minuteStatsService)
        {
            databaseService = database;
            RESTService = restService;
            // The page opens on the team tab with the game list view shown.
            TabLeagueInvisible = true;
            TabLeagueVisible = false;
            TabTeamInvisible = false;
            TabTeamVisible = true;
            IsVisibleGameListView = true;
            IsVisibleNoGamesGrid = false;
            CacheManager = new CacheManager(database);
            CacheManager.ClearCache(cacheKeyName);

        }

        private async Task ChangeTeamSearch()
        {
            // This acts only when the team tab is not already active. It re-runs the search when
            // SearchString holds at least three characters and is not all whitespace.
            if (TabTeamInvisible)
            {
                TabLeagueInvisible = true;
                TabLeagueVisible = false;
                TabTeamInvisible = false;
                TabTeamVisible = true;
                if (!string.IsNullOrWhiteSpace(SearchString) && SearchString.Length >= 3)
                {
                    await LoadGamesList();
                }
            }
        }

        private async Task ChangeLeagueSearch()
        {
            if (TabLeagueInvisible)
            {
                TabLeagueInvisible = false;
                TabLeagueVisible = true;
                TabTeamInvisible = true;
                TabTeamVisible = false;
                if (!string.IsNullOrWhiteSpace(SearchString) && SearchString.Length >= 3)
                {
                    await LoadGamesList();
                }
            }
        }
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            SearchTextColor= "#FFFFFF";
            // The text is white unless the selected theme string is exactly "Light", in which case
            // it is black.
            if(AppService.SelectedThemeString == "Light"){
                SearchTextColor = "#000000";
            }
            SendEventScreeView("Search");
        }
        protected override async Task LoadGamesList()
        {
            List<GameItem> list = await LoadGameItems();
            List<string> filtered = new List<string>();

            // Matching is case-insensitive: both sides are lowercased, then compared ordinally.
            // With SearchString "mun", a home team "Bayern Munich" is added. The Exists check adds
            // a name only once, even if it appears in many games, but it compares exact original
            // case.
            list.ForEach(
                    item =>
                    {
                        StringComparison comparisonType = StringComparison.Ordinal;

                        // On the team tab both home and away names are checked; otherwise only the
                        // league name is checked.
                        if (TabTeamVisible)
                        {
                            if (item.Home.Name.ToLower().IndexOf(SearchString.ToLower(), comparisonType) >= 0 && filtered.Exists(obj => obj == item.Home.Name) == false)
                            {
                                filtered.Add(item.Home.Name);
                            }
                            if (item.Away.Name.ToLower().IndexOf(SearchString.ToLower(), comparisonType) >= 0 && filtered.Exists(obj => obj == item.Away.Name) == false)
                            {
                                filtered.Add(item.Away.Name);
                            }
                        }
                        else
                        {
                            if (item.League.Name.ToLower().IndexOf(SearchString.ToLower(), comparisonType) >= 0 && filtered.Exists(obj => obj == item.League.Name) == false)
                            {
                                filtered.Add(item.League.Name);
                            }
                        }
                    });
            // Filtered is assigned only when matches exist. With no matches the previous names
            // stay in Filtered but are hidden behind the no-results view.
            if (filtered?.Count > 0)
            {
                IsVisibleFilteredListView = true;
                IsVisibleNoFilteredListView = false;
                IsVisibleGameListView = false;
                IsVisibleNoGamesGrid = false;
                Filtered = filtered;
            }
            else
            {
                IsVisibleFilteredListView = false;
                IsVisibleNoFilteredListView = true;
                IsVisibleGameListView = false;
                IsVisibleNoGamesGrid = false;
            }
            // This dismisses any loading dialog that is showing, once the views are updated.
            UserDialogs.Instance.HideLoading();
        }

        protected override void SetItems(List<GameItem> items)
        {
            // All is used here only to walk the list; the lambda always returns true, so every
            // item gets its stats flags, menu text and a back reference to this page model.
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
            RaisePropertyChanged(nameof(SetItems));
        }
        protected override async Task LoadFilteredGamesList(string selectedItem)
        {
            // The dialog is hidden before loading, unlike LoadGamesList, which hides it at the
            // end.
            UserDialogs.Instance.HideLoading();
            List<GameItem> list = await LoadGameItems();
            List<GameItem> liveGames = new List<GameItem>();
            String imageSourceActive = "FavoritSelected.png";
            String imageSourceInactive = "FavoriteDark.png";

            // The favourite icons depend on the theme, using the same exact "Light" comparison as
            // ViewIsAppearing.
            if(AppService.SelectedThemeString == "Light")
            {
                imageSourceActive = "FavoritSelectedLight.png";
                imageSourceInactive = "FavoriteLight.png";
            }
            List<FavoritItem> singleGames = favoritService.GetSingleGames();
            List<string> gameIdList = new List<string>();
            // The stored single-game favourite keys are collected once, so each game below is
            // checked against this list.
            singleGames.ForEach(
                    item =>
                    {
                        gameIdList.Add(item.key);
                    }
            );
            list.ForEach(
                    item =>
                    {
                        StringComparison comparisonType = StringComparison.Ordinal;
                        bool found = false;
                        if (TabTeamVisible)
                        {
                            // This is a substring match, so choosing "Ajax" also brings in games
                            // of "Ajax Cape Town". A home-team match skips the away check, and
                            // each game is added at most once.
                            if (item.Home.Name.ToLower().IndexOf(selectedItem.ToLower(), comparisonType) >= 0)
                            {
                                found = true;
                            }
                            else if (item.Away.Name.ToLower().IndexOf(selectedItem.ToLower(), comparisonType) >= 0)
                            {
                                found = true;
                            }
                        }
                        else
                        {
                            if (item.League.Name.ToLower().IndexOf(selectedItem.ToLower(), comparisonType) >= 0)
                            {
                                found = true;
                            }
                        }
                        if (found)
                        {
                            // A game counts as a favourite when a stored key equals its id.
                            if(gameIdList.FirstOrDefault(stringToCheck => stringToCheck == item.Id) != null){
                                item.IsFavoritActive = true;
                                item.FavoriteImageSource = imageSourceActive;
                            }else{
                                item.IsFavoritActive = false;
                                item.FavoriteImageSource = imageSourceInactive;
                            }
                            liveGames.Add(item);
                        }
                    });
            // When games match they go through SetItems. When none match, Items keeps its previous
            // contents, the empty grid is shown and the last-goal stats service is cleared.
            if (liveGames?.Count > 0)
            {
                IsVisibleGameListView = true;
                IsVisibleNoGamesGrid = false;
                IsVisibleFilteredListView = false;
                IsVisibleNoFilteredListView = false;
                SetItems(liveGames);
            }
            else
            {
                IsVisibleGameListView = false;
                IsVisibleNoGamesGrid = true;
                IsVisibleFilteredListView = false;
                IsVisibleNoFilteredListView = false;
                lastGoalStatsService.Clear();
            }
        }

        /// <summary>
        /// This is virtual, so a subclass can supply a different source. It is called only when the
        /// cache is not valid and the network is available.
        /// </summary>
        protected virtual async Task<List<GameItem>> RestService()
        {
            return await RESTService.GetLiveGames();
        }

        /// <summary>
        /// With internet access and an expired cache, REST data is fetched and, unless
        /// App.NetworkError is set, written to the cache if non-empty or cleared if empty. A valid
        /// cache, or no network, reads the cached JSON instead; an empty cache string gives an
        /// empty list. Any exception is reported and yields an empty list.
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
                        // A null result from the service pushes SetupPageModel, and execution then
                        // continues below.
                        if (liveGameItems == null)
                        {
                            await CoreMethods.PushPageModel<SetupPageModel>(true);
                        }
                        // When App.NetworkError is set, the fetched result is returned without
                        // touching the cache.
                        if (App.NetworkError == false)
                        {
                            if (liveGameItems.Count > 0)
                            {
                                CacheManager.SaveToCache(cacheKeyName, JsonConvert.SerializeObject(liveGameItems));
                            }
                            else
                            {
                                CacheManager.ClearCache(cacheKeyName);
                            }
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
                        string cacheValue = CacheManager.ReadFromCache(cacheKeyName);

                        if (cacheValue != string.Empty)
                        {
                            liveGameItems = JsonConvert.DeserializeObject<List<GameItem>>(cacheValue);
                        }
                        else
                        {
                            liveGameItems = new List<GameItem>();
                        }
                    }
                }
                else
                {
                    string cacheValue = CacheManager.ReadFromCache(cacheKeyName);

                    if (cacheValue != string.Empty)
                    {
                        liveGameItems = JsonConvert.DeserializeObject<List<GameItem>>(cacheValue);
                    }
                    else
                    {
                        liveGameItems = new List<GameItem>();
                    }
                }
            }
            catch (Exception ex)
            {
                Task.Run(() => AnalyticsService.Report(ex));
                Console.WriteLine(ex.ToString());
                liveGameItems = new List<GameItem>();
            }

            return liveGameItems;
        }
    }
}
