/*
 * Drives a page that lists upcoming games under a "today" and a "tomorrow" tab, with a toggle that
 * sorts the shown list by standing points. Tab commands show a loading dialog, set the tab flags
 * and call LoadGamesList. LoadGamesList gets both lists from LoadGameItems, writes the counts into
 * the tab labels, and shows the list of whichever tab flag is set. LoadGameItems takes the lists
 * either from the REST service or from the CacheManager, under two cache keys. The first load
 * starts when the "LoadUpcomingEvents" message subscribed in Init arrives. It sets IsInitView, and
 * from then on every ViewIsAppearing reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using JallaVio.Helper;
using JallaVio.Interfaces;
using JallaVio.Model.REST;
using JallaVio.Model.REST.Config;
using JallaVio.Services;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using static JallaVio.App;

namespace JallaVio
{
	public class NextPageModel : BasePageModel
	{
		private readonly IDatabase databaseService;
		private readonly IRESTService RESTService;
		private readonly IUserDialogs userDialogService;
		/// <summary>
		/// Supplies CacheTimeUpcomingGames, the age limit passed to IsCacheValid before the server
		/// is asked again.
		/// </summary>
		private readonly RestConfig restConfig = new RestConfig();
		/// <summary>
		/// Holds today's list under "UpcomingGames" and tomorrow's under "UpcomingGamesTomorrow".
		/// It is created in the constructor on top of the injected database.
		/// </summary>
		private readonly CacheManager CacheManager;

		// Variables Page NextPage
		private bool isInitView { get; set; }
		private bool isVisibleNoGamesText { get; set; }
		public bool IsInitView
		{
			get => isInitView;
			set
			{
				isInitView = value;
				RaisePropertyChanged(nameof(IsInitView));
			}
		}
		public bool IsVisibleNoGamesText
		{
			get => isVisibleNoGamesText;
			set
			{
				isVisibleNoGamesText = value;
				RaisePropertyChanged(nameof(IsVisibleNoGamesText));
			}
		}
		public string tabTodayChangeText { get; set; }
		public string TabTodayChangeText
		{
			get => tabTodayChangeText;
			set
			{
				tabTodayChangeText = value;
				RaisePropertyChanged(nameof(TabTodayChangeText));
			}
		}
		public string tabTomorrowChangeText { get; set; }
		public string TabTomorrowChangeText
		{
			get => tabTomorrowChangeText;
			set
			{
				tabTomorrowChangeText = value;
				RaisePropertyChanged(nameof(TabTomorrowChangeText));
			}
		}
		private bool isVisibleNoGamesGrid { get; set; }
		public bool IsVisibleNoGamesGrid
		{
			get => isVisibleNoGamesGrid;
			set
			{
				isVisibleNoGamesGrid = value;
				RaisePropertyChanged(nameof(IsVisibleNoGamesGrid));
			}
		}
		private bool isVisibleNoPremium { get; set; }
		public bool IsVisibleNoPremium
		{
			get => isVisibleNoPremium;
			set
			{
				isVisibleNoPremium = value;
				RaisePropertyChanged(nameof(IsVisibleNoPremium));
			}
		}
		private bool isVisibleGameListView { get; set; }
		public bool IsVisibleGameListView
		{
			get => isVisibleGameListView;
			set
			{
				isVisibleGameListView = value;
				RaisePropertyChanged(nameof(IsVisibleGameListView));
			}
		}
		private bool isVisibleNoPurchase { get; set; }
		public bool IsVisibleNoPurchase
		{
			get => isVisibleNoPurchase;
			set
			{
				isVisibleNoPurchase = value;
				RaisePropertyChanged(nameof(IsVisibleNoPurchase));
			}
		}
		private bool tabTodayIndicatorVisible { get; set; }
		public bool TabTodayIndicatorVisible
		{
			get => tabTodayIndicatorVisible;
			set
			{
				tabTodayIndicatorVisible = value;
				RaisePropertyChanged(nameof(TabTodayIndicatorVisible));
			}
		}
		private bool tabTableColorVisible { get; set; }
		public bool TabTableColorVisible
		{
			get => tabTableColorVisible;
			set
			{
				tabTableColorVisible = value;
				RaisePropertyChanged(nameof(TabTableColorVisible));
			}
		}
		private bool tabTableIndicatorVisible { get; set; }
		public bool TabTableIndicatorVisible
		{
			get => tabTableIndicatorVisible;
			set
			{
				tabTableIndicatorVisible = value;
				RaisePropertyChanged(nameof(TabTableIndicatorVisible));
			}
		}
		private bool tabTomorrowIndicatorVisible { get; set; }
		public bool TabTomorrowIndicatorVisible
		{
			get => tabTomorrowIndicatorVisible;
			set
			{
				tabTomorrowIndicatorVisible = value;
				RaisePropertyChanged(nameof(TabTomorrowIndicatorVisible));
			}
		}
		private bool tabTomorrowColorVisible { get; set; }
		public bool TabTomorrowColorVisible
		{
			get => tabTomorrowColorVisible;
			set
			{
				tabTomorrowColorVisible = value;
				RaisePropertyChanged(nameof(TabTomorrowColorVisible));
			}
		}
		private bool tabTodayColorVisible { get; set; }
		public bool TabTodayColorVisible
		{
			get => tabTodayColorVisible;
			set
			{
				tabTodayColorVisible = value;
				RaisePropertyChanged(nameof(TabTodayColorVisible));
			}
		}

		private List<UpcomingModel> items { get; set; }
		public List<UpcomingModel> Items
		{
			get => items;
			set
			{
				// Null is ignored, so the previous list stays bound. LoadGamesList also leaves
				// Items unchanged when the selected tab is empty and only hides the list view.
				if (value != null)
				{
					items = value;
					RaisePropertyChanged(nameof(Items));
				}
			}
		}

		bool pullToReloadIsRefreshing { get; set; }
		public bool PullToReloadIsRefreshing
		{
			get => pullToReloadIsRefreshing;
			set
			{
				pullToReloadIsRefreshing = value;
				RaisePropertyChanged(nameof(PullToReloadIsRefreshing));
			}
		}
		bool isVisibleUpcomingGrid { get; set; }
		public bool IsVisibleUpcomingGrid
		{
			get => isVisibleUpcomingGrid;
			set
			{
				isVisibleUpcomingGrid = value;
				RaisePropertyChanged(nameof(IsVisibleUpcomingGrid));
			}
		}

		/// <summary>
		/// Each command property is expression-bodied, so every read builds a new Command.
		/// </summary>
		public Command PullToReloadCommand => new Command(async () =>
		{
			// The refreshing flag is cleared after the try/catch, so the spinner stops even when
			// loading throws. Without a purchase, only the flag flips.
			PullToReloadIsRefreshing = true;
			try
			{
				if (HasInAppPurchase)
				{
					UserDialogs.Instance.ShowLoading("Loading...");
					SendEvent("Autoreload", "ScreenName", "FixturesToday");
					await LoadGamesList();
				}
			}
			catch (Exception ex)
			{
				// Reporting runs in a task that is not awaited, so the handler goes on at once.
				Task.Run(() => AnalyticsService.Report(ex));
				Console.WriteLine(ex.ToString());
			}
			PullToReloadIsRefreshing = false;
		});
		public Command OpenSettingsCommand => new Command(async () =>
		{
			try
			{
				await CoreMethods.PushPageModel<SettingsPageModel>(null);
			}
			catch (Exception ex)
			{
				Task.Run(() => AnalyticsService.Report(ex));
				Console.WriteLine("Error navigation to settings page: " + ex.Message);
			}
		});
		/// <summary>
		/// Does the same as the pull-to-reload command, but with no refreshing flag and no
		/// exception handling.
		/// </summary>
		public Command ReloadOverviewCommand => new Command(async () =>
		{
			if (HasInAppPurchase)
			{
				UserDialogs.Instance.ShowLoading("Loading...");
				SendEvent("Autoreload", "ScreenName", "FixturesToday");
				await LoadGamesList();
			}
		});
		public Command TabTodayChangeCommand => new Command(async () =>
		{
			// Show loading
			UserDialogs.Instance.ShowLoading("Loading...");
			await ChangeGamesListToday();
		});
		public Command TabTomorrowChangeCommand => new Command(async () =>
		{
			// Show loading
			UserDialogs.Instance.ShowLoading("Loading...");
			await ChangeGamesListTomorrow();
		});
		public Command TabTableChangeCommand => new Command(async () =>
		{
			// Show loading
			UserDialogs.Instance.ShowLoading("Loading...");
			await ChangeGamesListTable();
		});

		/// <summary>
		/// Starts on the today tab. Every *ColorVisible flag is set to the opposite of its
		/// *IndicatorVisible flag, and the tab methods keep that pairing. Both cache keys are
		/// cleared before any load runs.
		/// </summary>
		public NextPageModel(IDatabase database, IRESTService restService, IUserDialogs userDialogs, IFavoritService favoritService, IBillingService billingService, ILastGoalStatsService lastGoalStatsService, IMinuteStatsService minuteStatsService) : base(favoritService, billingService, restService, lastGoalStatsService, minuteStatsService)
		{
			databaseService = database;
			RESTService = restService;
			userDialogService = userDialogs;
			IsVisibleGameListView = true;
			IsVisibleNoGamesGrid = false;
			IsVisibleNoPremium = false;
			TabTodayIndicatorVisible = true;
			TabTomorrowIndicatorVisible = false;
			TabTodayColorVisible = false;
			TabTomorrowColorVisible = true;
			TabTableIndicatorVisible = false;
			TabTableColorVisible = true;
			CacheManager = new CacheManager(database);
			CacheManager.ClearCache("UpcomingGamesTomorrow");
			CacheManager.ClearCache("UpcomingGames");
		}

		public override void Init(object initData)
		{
			base.Init(initData);
			// Notification message events
			MessagingCenter.Subscribe<Application, string>(Application.Current, "LoadUpcomingEvents", (sender, value) =>
			{
				// Use invokeOnMainThread because we are operating in a different thread
				Device.BeginInvokeOnMainThread(async () =>
				{
					// Set template selector value
					App.CurrentGamePage = App.CurrentPageForTemplateSelectorType.NotSet;
					// IsInitView is set only after the first load, so ViewIsAppearing does not
					// reload before this message has arrived. Without a purchase, IsInitView is
					// still set and the subscription page is pushed.
					if (HasInAppPurchase)
					{
						IsVisibleNoPurchase = false;
						IsVisibleUpcomingGrid = true;
						UserDialogs.Instance.ShowLoading("Loading...");
						await LoadGamesList();
						// Set view on ready
						IsInitView = true;
					}
					else
					{
						IsInitView = true;
						UserDialogs.Instance.HideLoading();
						await CoreMethods.PushPageModel<SubscriptionPageModel>();
					}
				});
			});
		}

		protected async override void ViewIsAppearing(object sender, System.EventArgs e)
		{
			base.ViewIsAppearing(sender, e);
			// Once initialised, a user without a purchase is sent to the subscription page on
			// every appearance.
			if (!HasInAppPurchase && IsInitView)
			{
				UserDialogs.Instance.HideLoading();
				await CoreMethods.PushPageModel<SubscriptionPageModel>();
			}
			// Save screen view
			if (TabTodayIndicatorVisible)
			{
				SendEventScreeView("FixturesToday");
			}
			else
			{
				SendEventScreeView("FixturesTomorrow");
			}
			// Reload data if appearing
			if (HasInAppPurchase && IsInitView)
			{
				IsVisibleNoPurchase = false;
				await LoadGamesList();
			}
		}

		// Game list today
		async Task ChangeGamesListToday()
		{
			TabTodayIndicatorVisible = true;
			TabTomorrowIndicatorVisible = false;
			TabTodayColorVisible = false;
			TabTomorrowColorVisible = true;
			SendEventScreeView("FixturesToday");
			await LoadGamesList();
		}

		// Game list tomorrow
		async Task ChangeGamesListTomorrow()
		{
			TabTodayIndicatorVisible = false;
			TabTomorrowIndicatorVisible = true;
			TabTodayColorVisible = true;
			TabTomorrowColorVisible = false;
			SendEventScreeView("FixturesTomorrow");
			await LoadGamesList();
		}

		// Game list table
		async Task ChangeGamesListTable()
		{
			// When PurchaseSate is still its enum default, this opens the purchase page and leaves
			// the table flags unchanged.
			if (AppService.PurchaseSate == default(AppService.PurchaseStates))
			{
				await CoreMethods.PushPageModel<PurchasePageModel>();
				return;
			}
			// Toggles sort-by-standings mode, independently of which day tab is selected.
			if (TabTableIndicatorVisible)
			{
				TabTableIndicatorVisible = false;
				TabTableColorVisible = true;
			}
			else
			{
				TabTableIndicatorVisible = true;
				TabTableColorVisible = false;
			}
			SendEventScreeView("FixturesTableForm");
			await LoadGamesList();
		}

		/// <summary>
		/// Assumes the loading dialog may be open and always hides it at the end.
		/// </summary>
		private async Task LoadGamesList()
		{
			var (today, tomorrow) = await LoadGameItems();
			var TodayCount = "0";
			var TomorrowCount = "0";
			// The default is the "no games" grid; the list view is switched back on only when the
			// selected tab has items.
			IsVisibleGameListView = false;
			IsVisibleNoGamesGrid = true;
			if (today?.Count > 0)
			{
				TodayCount = today.Count.ToString();
			}
			if (tomorrow?.Count > 0)
			{
				TomorrowCount = tomorrow.Count.ToString();
			}
			// Counts fall back to "0" for null or empty lists. For example, 3 games today and none
			// tomorrow give the translated labels "… (3)" and "… (0)".
			TabTodayChangeText = TranslationTables.Translate("TabTextToday") + " (" + TodayCount + ")";
			TabTomorrowChangeText = TranslationTables.Translate("TabTextTomorrow") + " (" + TomorrowCount + ")";

			// The tab methods keep the today and tomorrow indicators mutually exclusive, so at
			// most one of these branches assigns Items.
			if (today?.Count > 0 && TabTodayIndicatorVisible)
			{
				if (TabTableIndicatorVisible)
				{
					// OrderByDescending builds a new sorted list, so the highest StandingPoints
					// come first.
					today = today.OrderByDescending(o => o.StandingPoints).ToList();
				}
				IsVisibleGameListView = true;
				IsVisibleNoGamesGrid = false;
				Items = today;
			}
			if (tomorrow?.Count > 0 && TabTomorrowIndicatorVisible)
			{
				if (TabTableIndicatorVisible)
				{
					tomorrow = tomorrow.OrderByDescending(o => o.StandingPoints).ToList();
				}
				IsVisibleGameListView = true;
				IsVisibleNoGamesGrid = false;
				Items = tomorrow;
			}
			UserDialogs.Instance.HideLoading();
		}

		/// <summary>
		/// Returns both lists and never throws. On an exception it returns whatever was assigned so
		/// far, which starts as two empty lists.
		/// </summary>
		private async Task<(List<UpcomingModel> today, List<UpcomingModel> tomorrow)> LoadGameItems()
		{
			List<UpcomingModel> UpcomingModelsToday = new List<UpcomingModel>();
			List<UpcomingModel> UpcomingModelsTomorow = new List<UpcomingModel>();

			try
			{
				// Check network connection
				if (Xamarin.Essentials.Connectivity.NetworkAccess == NetworkAccess.Internet)
				{
					// Only the "UpcomingGames" key's age is checked; tomorrow's list is refreshed
					// or read together with it.
					if (!CacheManager.IsCacheValid("UpcomingGames", restConfig.CacheTimeUpcomingGames))
					{
						// Get data from server
						UpcomingArrayModel UpcomingItem = await RESTService.GetUpcomingGames();
						if (UpcomingItem == null)
						{
							await CoreMethods.PushPageModel<SetupPageModel>();
						}
						// App.NetworkError is read after the REST call. When it is set, both lists
						// stay empty and the cache is left untouched.
						if (App.NetworkError == false)
						{
							UpcomingModelsToday = UpcomingItem.Today;
							UpcomingModelsTomorow = UpcomingItem.Tomorrow;
							// A non-empty list is stored as JSON. An empty one clears its key
							// instead of being saved.
							if (UpcomingModelsToday.Count > 0)
							{
								// Save data to chache
								CacheManager.SaveToCache("UpcomingGames", JsonConvert.SerializeObject(UpcomingModelsToday));
							}
							else
							{
								CacheManager.ClearCache("UpcomingGames");
							}
							if (UpcomingModelsTomorow.Count > 0)
							{
								CacheManager.SaveToCache("UpcomingGamesTomorrow", JsonConvert.SerializeObject(UpcomingModelsTomorow));
							}
							else
							{
								CacheManager.ClearCache("UpcomingGamesTomorrow");
							}
							Console.WriteLine("===============================");
							Console.WriteLine("Upcoming GameData from SERVER");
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
						// Get data from chache
						var cachedToday = CacheManager.ReadFromCache("UpcomingGames");
						var cachedTomorrow = CacheManager.ReadFromCache("UpcomingGamesTomorrow");
						// An empty cache string becomes an empty list; anything else is parsed as
						// JSON.
						if (cachedToday != string.Empty)
						{
							UpcomingModelsToday = JsonConvert.DeserializeObject<List<UpcomingModel>>(cachedToday);
						}
						else
						{
							UpcomingModelsToday = new List<UpcomingModel>();
						}
						if (cachedTomorrow != string.Empty)
						{
							UpcomingModelsTomorow = JsonConvert.DeserializeObject<List<UpcomingModel>>(cachedTomorrow);
						}
						else
						{
							UpcomingModelsTomorow = new List<UpcomingModel>();
						}
						Console.WriteLine("===============================");
						Console.WriteLine("Upcoming GameData from CACHE");
						Console.WriteLine("===============================");
					}
				}
				else
				{
					// Get data from chache 
					var cachedToday = CacheManager.ReadFromCache("UpcomingGames");
					var cachedTomorrow = CacheManager.ReadFromCache("UpcomingGamesTomorrow");
					if (cachedToday != string.Empty)
					{
						UpcomingModelsToday = JsonConvert.DeserializeObject<List<UpcomingModel>>(cachedToday);
					}
					else
					{
						UpcomingModelsToday = new List<UpcomingModel>();
					}
					if (cachedTomorrow != string.Empty)
					{
						UpcomingModelsTomorow = JsonConvert.DeserializeObject<List<UpcomingModel>>(cachedTomorrow);
					}
					else
					{
						UpcomingModelsTomorow = new List<UpcomingModel>();
					}
					Console.WriteLine("================================================");
					Console.WriteLine("Upcoming GameData from CACHE (NO Internet connection");
					Console.WriteLine("================================================");
				}
			}
			catch (Exception ex)
			{
				Task.Run(() => AnalyticsService.Report(ex));
				System.Console.WriteLine(ex);
			}
			return (today: UpcomingModelsToday, tomorrow: UpcomingModelsTomorow);
		}

		public override void ReverseInit(object returnedData)
		{
			base.ReverseInit(returnedData);
		}
	}
}
