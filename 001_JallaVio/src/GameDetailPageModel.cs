/*
 * Drives a single match's detail screen: it fetches the game's details from the REST service and
 * turns them into bound lists for the score card, team comparison, timeline and lineups, along
 * with row and list heights the view is sized with. Init takes the passed game and sets matchID,
 * which every fetch, favourite toggle and push send uses. ViewIsAppearing, and ReloadDetailCommand
 * when reloading has stopped, start a one-second timer that calls LoadGamesList again after a
 * configured number of ticks; ViewIsDisappearing switches it off. LoadGamesList builds the score
 * card item and the favourite state itself, then hands the same detail to Process_LineUp,
 * Process_TeamsComparison and Process_TimeLine.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using JallaVio.Interfaces;
using JallaVio.Model;
using JallaVio.Model.REST;
using JallaVio.Model.REST.Config;
using JallaVio.Services;
using FreshMvvm;
using System.Linq;
using System.Threading;
using System.Web;

namespace JallaVio
{
    /// <summary>
    /// Page model for the detail screen; every public property raises its own change notice so the
    /// bound view follows each assignment.
    /// </summary>
    public class GameDetailPageModel : BasePageModel
    {
        private List<GameItem> items { get; set; }
        /// <summary>
        /// Holds the one-element list built by LoadGamesList for the score card. A null assignment
        /// is ignored: the old list stays and no change is raised.
        /// </summary>
        public List<GameItem> Items
        {
            get { return items; }
            set
            {
                if (value != null)
                {
                    items = value;
                    RaisePropertyChanged("Items");
                }
            }
        }

        private List<StatItem_TeamsComparison> statItems_TeamsComparison { get; set; }
        /// <summary>
        /// Like the other list properties here, null is ignored; the Process_ methods always assign
        /// a freshly built list, so the view sees a new collection rather than edits to the old
        /// one.
        /// </summary>
        public List<StatItem_TeamsComparison> StatItems_TeamsComparison
        {
            get { return statItems_TeamsComparison; }
            set
            {
                if (value != null)
                {
                    statItems_TeamsComparison = value;
                    RaisePropertyChanged("StatItems_TeamsComparison");
                }
            }
        }

        private List<StatItem_TimeLine> statItems_TimeLine { get; set; }
        public List<StatItem_TimeLine> StatItems_TimeLine
        {
            get { return statItems_TimeLine; }
            set
            {
                if (value != null)
                {
                    statItems_TimeLine = value;
                    RaisePropertyChanged("StatItems_TimeLine");
                }
            }
        }

        private List<Model.StatItems_Lineup> statItems_StartLineup { get; set; }
        public List<Model.StatItems_Lineup> StatItems_StartLineup
        {
            get { return statItems_StartLineup; }
            set
            {
                if (value != null)
                {
                    statItems_StartLineup = value;
                    RaisePropertyChanged("StatItems_StartLineup");
                }
            }
        }

        private List<Model.StatItems_Lineup> statItems_SubstitutionLineup { get; set; }
        public List<Model.StatItems_Lineup> StatItems_SubstitutionLineup
        {
            get { return statItems_SubstitutionLineup; }
            set
            {
                if (value != null)
                {
                    statItems_SubstitutionLineup = value;
                    RaisePropertyChanged("StatItems_SubstitutionLineup");
                }
            }
        }

        private bool autoReloadisEnabled { get; set; }
        /// <summary>
        /// The timer callback reads this on every tick, so setting it false stops the running timer
        /// on its next tick; the callback itself also sets it false when it stops on a network
        /// error.
        /// </summary>
        public bool AutoReloadisEnabled
        {
            get { return autoReloadisEnabled; }
            set
            {
                autoReloadisEnabled = value;
                RaisePropertyChanged("AutoReloadisEnabled");
            }
        }

        private bool showOnDetailPage { get; set; }
        public bool ShowOnDetailPage
        {
            get { return showOnDetailPage; }
            set
            {
                showOnDetailPage = value;
                RaisePropertyChanged("ShowOnDetailPage");
            }
        }

        // The number of the newest auto reload timer; an older one stops on its next tick.
        private int autoReloadTimer;

        /// <summary>
        /// Counts seconds since the last timed reload; the timer and ViewIsDisappearing write the
        /// backing field directly, so those changes raise no notice for AutoReloadCounter.
        /// </summary>
        private int autoReloadCounter { get; set; }
        public int AutoReloadCounter
        {
            get { return autoReloadCounter; }
            set
            {
                autoReloadCounter = value;
                RaisePropertyChanged("AutoReloadCounter");
            }
        }

        /// <summary>
        /// Reloads on demand. If the timer has stopped, because the page left or a network error
        /// switched reloading off, it re-enables reloading and starts a fresh timer, whose new
        /// number also retires any older timer still registered.
        /// </summary>
        public Command ReloadDetailCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (!AutoReloadisEnabled)
                    {
                        AutoReloadisEnabled = true;
                        AutoLoadGamesList();
                    }

                    UserDialogs.Instance.ShowLoading("Loading...");
                    SendEvent("Autoreload", "ScreenName", "GameDetailSite");

                    // LoadGamesList hides the loading dialog, also when it fails or is offline.
                    await LoadGamesList();
                });
            }
        }
        
        /// <summary>
        /// Fixed height given to DateRowHeight in the constructor.
        /// </summary>
        private const int DATE_ROW_HEIGHT = 50;

        /// <summary>
        /// Supplies PushDomain for push sends and RefreshDetailIntervall for the reload timer.
        /// </summary>
        private readonly RestConfig restConfig = new RestConfig();
        private readonly IDatabase databaseService;
        private readonly IUserDialogs userDialogService;
        private readonly IRESTService RESTService;

        private bool hasLineup = false;

        /// <summary>
        /// Set by Process_LineUp as the opposite of NoLineup, judged on the starting lineup only;
        /// both stay false until a detail with a lineup section has been processed.
        /// </summary>
        public bool HasLineup
        {
            get { return hasLineup; }
            set
            {
                hasLineup = value;
                RaisePropertyChanged("HasLineup");
            }
        }

        private bool noLineup;

        public bool NoLineup
        {
            get { return noLineup; }
            set
            {
                noLineup = value;
                RaisePropertyChanged("NoLineup");
            }
        }

        private int headerRowHeight;

        public int HeaderRowHeight
        {
            get { return headerRowHeight; }
            set
            {
                headerRowHeight = value;
                RaisePropertyChanged("HeaderRowHeight");
            }
        }

        private int dateRowHeight;

        public int DateRowHeight
        {
            get { return dateRowHeight; }
            set
            {
                dateRowHeight = value;
                RaisePropertyChanged("DateRowHeight");
            }
        }

        private int seperatorRowHeight = 0;

        public int SeperatorRowHeight
        {
            get { return seperatorRowHeight; }
            set
            {
                seperatorRowHeight = value;
                RaisePropertyChanged("SeperatorRowHeight");
            }
        }

        private string date = string.Empty;

        public string Date
        {
            get { return date; }
            set
            {
                date = value;
                RaisePropertyChanged("Date");
            }
        }

        private string stadium = string.Empty;

        public string Stadium
        {
            get { return stadium; }
            set
            {
                stadium = value;
                RaisePropertyChanged("Stadium");
            }
        }

        private string round = string.Empty;

        public string Round
        {
            get { return round; }
            set
            {
                round = value;
                RaisePropertyChanged("Round");
            }
        }

        private string laegue = string.Empty;

        public string Laegue
        {
            get { return laegue; }
            set
            {
                laegue = value;
                RaisePropertyChanged("Laegue");
            }
        }

        private bool dateBlockVisible;

        public bool DateBlockVisible
        {
            get { return dateBlockVisible; }
            set
            {
                dateBlockVisible = value;
                RaisePropertyChanged("DateBlockVisible");
            }
        }

        private bool timelineIndicatorVisible = false;

        /// <summary>
        /// Of the four section indicators, the constructor turns only this one on;
        /// HideAllButtonIndicators clears all four.
        /// </summary>
        public bool TimelineIndicatorVisible
        {
            get { return timelineIndicatorVisible; }
            set
            {
                timelineIndicatorVisible = value;
                RaisePropertyChanged("TimelineIndicatorVisible");
            }
        }

        private bool teamComparisonIndicatorVisible = false;

        public bool TeamComparisonIndicatorVisible
        {
            get { return teamComparisonIndicatorVisible; }
            set
            {
                teamComparisonIndicatorVisible = value;
                RaisePropertyChanged("TeamComparisonIndicatorVisible");
            }
        }

        private bool lineupIndicatorVisible = false;

        public bool LineupIndicatorVisible
        {
            get { return lineupIndicatorVisible; }
            set
            {
                lineupIndicatorVisible = value;
                RaisePropertyChanged("LineupIndicatorVisible");
            }
        }

        private bool tableIndicatorVisible = false;

        public bool TableIndicatorVisible
        {
            get { return tableIndicatorVisible; }
            set
            {
                tableIndicatorVisible = value;
                RaisePropertyChanged("TableIndicatorVisible");
            }
        }

        private int teamsComparisonListViewHeight;

        /// <summary>
        /// The four list heights are sums built row by row in the Process_ methods, so each list
        /// view can get a height that fits all its rows.
        /// </summary>
        public int TeamsComparisonListViewHeight
        {
            get { return teamsComparisonListViewHeight; }
            set
            {
                teamsComparisonListViewHeight = value;
                RaisePropertyChanged("TeamsComparisonListViewHeight");
            }
        }

        private int timeLineListViewHeight;

        public int TimeLineListViewHeight
        {
            get { return timeLineListViewHeight; }
            set
            {
                timeLineListViewHeight = value;
                RaisePropertyChanged("TimeLineListViewHeight");
            }
        }

        private int lineupStartingListViewHeight;

        public int LineupStartingListViewHeight
        {
            get { return lineupStartingListViewHeight; }
            set
            {
                lineupStartingListViewHeight = value;
                RaisePropertyChanged("LineupStartingListViewHeight");
            }
        }

        private int lineupSubstitutesListViewHeight;

        public int LineupSubstitutesListViewHeight
        {
            get { return lineupSubstitutesListViewHeight; }
            set
            {
                lineupSubstitutesListViewHeight = value;
                RaisePropertyChanged("LineupSubstitutesListViewHeight");
            }
        }

        /// <summary>
        /// The four section commands send only a section name as the ScrollTo message from the
        /// application object; whatever subscribes to that message does the scrolling. Each get
        /// builds a new Command.
        /// </summary>
        public Command TimelineCommand
        {
            get
            {
                return new Command(() =>
                {
                    MessagingCenter.Send(Xamarin.Forms.Application.Current, "ScrollTo", "TIMELINE");
                });
            }
        }

        public Command TeamComparisonCommand
        {
            get
            {
                return new Command(() =>
                {
                    MessagingCenter.Send(Xamarin.Forms.Application.Current, "ScrollTo", "TEAMCOMPARISON");
                });
            }
        }

        public Command LineupCommand
        {
            get
            {
                return new Command(() =>
                {
                    MessagingCenter.Send(Xamarin.Forms.Application.Current, "ScrollTo", "LINEUP");
                });
            }
        }

        public Command TableCommand
        {
            get
            {
                return new Command(() =>
                {
                    MessagingCenter.Send(Xamarin.Forms.Application.Current, "ScrollTo", "TABLE");
                });
            }
        }

        /// <summary>
        /// Requests the slide-out menu through the same messaging path as the section commands.
        /// </summary>
        public Command ShowSlideOutMenuCommand
        {
            get
            {
                return new Command(() =>
                {
                    MessagingCenter.Send(Xamarin.Forms.Application.Current, "ShowSlideOutMenu", 0);
                });
            }
        }

        private bool isEnabledPushNotificationsButton = false;

        /// <summary>
        /// Switched on only for admins in ViewIsAppearing, together with a push row height of 70;
        /// for other users the row height is 0.
        /// </summary>
        public bool IsEnabledPushNotificationsButton
        {
            get { return isEnabledPushNotificationsButton; }
            set
            {
                isEnabledPushNotificationsButton = value;
                RaisePropertyChanged("IsEnabledPushNotificationsButton");
            }
        }

        private bool isFavoritActive = false;

        /// <summary>
        /// LoadGamesList sets this true when the game id is among the stored single-game
        /// favourites, and FavoritCommandDetail reads it to decide between removing and adding.
        /// </summary>
        public bool IsFavoritActive
        {
            get { return isFavoritActive; }
            set
            {
                isFavoritActive = value;
                RaisePropertyChanged("IsFavoritActive");
            }
        }

        private int statsRowHeight = 0;

        /// <summary>
        /// After every successful LoadGamesList this ends at 445.
        /// </summary>
        public int StatsRowHeight
        {
            get { return statsRowHeight; }
            set
            {
                statsRowHeight = value;
                RaisePropertyChanged("StatsRowHeight");
            }
        }

        private bool isFavoritInactive = false;

        /// <summary>
        /// LoadGamesList always gives this the same value as IsFavoritActive.
        /// </summary>
        public bool IsFavoritInactive
        {
            get { return isFavoritInactive; }
            set
            {
                isFavoritInactive = value;
                RaisePropertyChanged("IsFavoritInactive");
            }
        }

        private string favoriteImageSource = string.Empty;

        public string FavoriteImageSource
        {
            get { return favoriteImageSource; }
            set
            {
                favoriteImageSource = value;
                RaisePropertyChanged("FavoriteImageSource");
            }
        }

        /// <summary>
        /// Toggles the open game as a single-game favourite. Without a matchID or a
        /// LiveGameItemParam nothing happens; any exception is reported to analytics and logged
        /// rather than thrown.
        /// </summary>
        public Command FavoritCommandDetail
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        if (!String.IsNullOrWhiteSpace(matchID) && LiveGameItemParam != null)
                        {
                            // IsFavoritActive reflects the stored favourites as of the last
                            // LoadGamesList, so a toggle acts on that state.
                            if (IsFavoritActive)
                            {
                                favoritService.DelSingleGame(matchID);
                                SendEvent("DelFavorit", "GameType", "SingleGame");
                            }
                            else
                            {
                                // The game as the detail shows it: an item from a notification
                                // holds only its id, and the saved score needs its minute.
                                favoritService.AddSingleGame(matchID, Items?.FirstOrDefault() ?? LiveGameItemParam);
                                SendEvent("AddFavorit", "GameType", "SingleGame");
                            }

                            // Reloads without awaiting, so the favourite icon and flags are
                            // recomputed from the updated storage.
                            LoadGamesList();
                        }
                    }
                    catch (Exception ex)
                    {
                        Task.Run(() => AnalyticsService.Report(ex));
                        Console.WriteLine("Error navigation to settings page: " + ex.Message);
                    }
                });
            }
        }

        

        private int pushNotificationRowHeight = 0;

        public int PushNotificationRowHeight
        {
            get { return pushNotificationRowHeight; }
            set
            {
                pushNotificationRowHeight = value;
                RaisePropertyChanged("PushNotificationRowHeight");
            }
        }

        /// <summary>
        /// The three push commands differ only in the type code they pass. Each shows the loading
        /// dialog and starts the send without awaiting it; SendPushNotificationAsync hides the
        /// dialog on every path.
        /// </summary>
        public Command PushNotificationHomeCommand
        {
            get
            {
                return new Command(() =>
                {

                    UserDialogs.Instance.ShowLoading("Loading...");
                    SendPushNotificationAsync("1");
                });
            }
        }

        public Command PushNotificationAwayCommand
        {
            get
            {
                return new Command(() =>
                {

                    UserDialogs.Instance.ShowLoading("Loading...");
                    SendPushNotificationAsync("2");
                });
            }
        }

        public Command PushNotificationBothCommand
        {
            get
            {
                return new Command(() =>
                {

                    UserDialogs.Instance.ShowLoading("Loading...");
                    SendPushNotificationAsync("3");
                });
            }
        }

        /// <summary>
        /// Asks for confirmation, then sends the push for matchID on a background task and shows
        /// the server's message with its status as the alert title. Declining skips the send but
        /// still hides the loading dialog; an exception is reported, logged and also hides it.
        /// </summary>
        private async Task SendPushNotificationAsync(string type)
        {
            try
            {
                var result = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig { Title = "Manueller Push Versenden?", Message = "Soll der manuelle Push wirklich versendet werden?", OkText = "Senden", CancelText = "Abbrechen" });
                if (result)
                {
                    await Task.Run(async () =>
                    {
                        PushNotificationModel response = await RESTService.SendPushNotification(matchID, type, restConfig.PushDomain);
                        // The alert is started but not awaited, so the background task ends as
                        // soon as it is shown.
                        UserDialogs.Instance.AlertAsync(response.Message.ToString(), response.Status.ToString(), "OK");
                    });
                }

                UserDialogs.Instance.HideLoading();

            }
            catch (Exception ex)
            {
                Task.Run(() => AnalyticsService.Report(ex));
                Console.WriteLine("Error navigation to Privacy page: " + ex.Message);
                UserDialogs.Instance.HideLoading();
            }

        }

        /// <summary>
        /// Sets the fixed header, date and separator row heights and starts with the timeline
        /// indicator shown. The stat services go to the base constructor and are also assigned to
        /// the minuteStatsService and lastGoalStatsService fields, which LoadGamesList reads for
        /// the per-game stat flags.
        /// </summary>
        public GameDetailPageModel(IDatabase database, IRESTService restService, IUserDialogs userDialogs, IFavoritService favoritService, IBillingService billingService, ILastGoalStatsService lastGoalStatsService, IMinuteStatsService minuteStatsService) : base(favoritService, billingService, restService, lastGoalStatsService, minuteStatsService)
        {
            HeaderRowHeight = 130;
            DateRowHeight = DATE_ROW_HEIGHT;
            SeperatorRowHeight = 1;

            DateBlockVisible = true;
            ShowOnDetailPage = false;

            TimelineIndicatorVisible = true;

            RESTService = restService;

            this.minuteStatsService = minuteStatsService;
            this.lastGoalStatsService = lastGoalStatsService;

            databaseService = database;
            userDialogService = userDialogs;
        }

        /// <summary>
        /// Clears all four section indicators at once, so a caller can then turn on just the one
        /// for the chosen section.
        /// </summary>
        public void HideAllButtonIndicators()
        {
            TimelineIndicatorVisible = false;
            TeamComparisonIndicatorVisible = false;
            LineupIndicatorVisible = false;
            TableIndicatorVisible = false;
        }

        /// <summary>
        /// Without internet access it does nothing but hide the loading dialog. Online, it fetches
        /// the detail for matchID and rebuilds every bound section from it. An exception at any
        /// step is reported and logged and leaves the sections already assigned in place; the
        /// finally block hides the loading dialog in every case.
        /// </summary>
        protected override async Task LoadGamesList()
        {
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    GameDetailItem gameDetailItem = null;

                    gameDetailItem = await RESTService.GetGameDetail(matchID);

                    // The fetched id becomes FavoritParam, so later favourite work uses the
                    // server's id for the game.
                    FavoritParam = gameDetailItem.Id;
                    bool favoritSelected = false;

                    string selected = "FavoritSelected.png";
                    string notSelected = "FavoriteDark.png";

                    // The light theme swaps both favourite icons for their light variants; any
                    // other theme string keeps the dark ones.
                    if (AppService.SelectedThemeString == "Light")
                    {
                        selected = "FavoritSelectedLight.png";
                        notSelected = "FavoriteLight.png";
                    }


                    // Collects the keys of all stored single-game favourites; the game counts as a
                    // favourite when one key equals the detail's id, e.g. keys "12" and "40"
                    // against id "40" find "40" and select the favourite icon.
                    var singleGames = favoritService.GetSingleGames();
                    List<string> gameIdList = new List<string>();
                    singleGames.ForEach(item => gameIdList.Add(item.key));
                    // The favourite check looks for the first stored key that equals the game id.
                    var id = gameIdList.FirstOrDefault(stringToCheck => stringToCheck == gameDetailItem.Id);

                    // Hidden here already, before the lists are built; the finally block hides it
                    // again.
                    UserDialogs.Instance.HideLoading();

                    // The detail is copied field by field into a new GameItem, with
                    // ShowStatsDetail on, DetailPage set to "Detail" and Base pointing back at
                    // this page model.
                    GameItem gameItem = new GameItem();
                    List<GameItem> gamesList = new List<GameItem>();

                    if (id != null)
                    {
                        favoritSelected = true;
                        FavoriteImageSource = selected;
                        IsFavoritActive = favoritSelected;
                        IsFavoritInactive = true;
                    }
                    else
                    {

                        favoritSelected = false;
                        FavoriteImageSource = notSelected;
                        IsFavoritActive = favoritSelected;
                        IsFavoritInactive = false;
                    }

                    gameItem.League = gameDetailItem.League;
                    gameItem.Id = gameDetailItem.Id;
                    gameItem.SportId = gameDetailItem.SportId;
                    gameItem.Time = gameDetailItem.Time;
                    gameItem.TimeStatus = gameDetailItem.TimeStatus;
                    gameItem.Time_Status = gameDetailItem.Time_Status.ToString();
                    gameItem.Home = gameDetailItem.Home;
                    gameItem.Away = gameDetailItem.Away;
                    gameItem.Ss = gameDetailItem.Ss;
                    gameItem.Scores = gameDetailItem.Scores;
                    gameItem.Timer = gameDetailItem.Timer;
                    gameItem.Notification = gameDetailItem.Notification;
                    gameItem.Calculation = gameDetailItem.Calculation;
                    gameItem.CalculationView = gameDetailItem.CalculationView;
                    gameItem.CalculationAppView = gameDetailItem.CalculationAppView;
                    gameItem.Stats = gameDetailItem.Stats;
                    gameItem.ShowStatsDetail = true;
                    gameItem.Halftime = gameDetailItem.Halftime;
                    gameItem.Notification.NotificationForBothTeams = gameDetailItem.Notification.NotificationForBothTeams;
                    gameItem.Notification.notificationIsSendMinute = gameDetailItem.Notification.notificationIsSendMinute;
                    gameItem.DetailPage = "Detail";
                    gameItem.StatsDelta = gameDetailItem.StatsDelta;
                    gameItem.HasStatsDelta = gameDetailItem.HasStatsDelta;
                    gameItem.Stats10 = gameDetailItem.Stats10;
                    gameItem.Stats15 = gameDetailItem.Stats15;
                    gameItem.Stats20 = gameDetailItem.Stats20;
                    gameItem.Standing = gameDetailItem.Standing;
                    gameItem.ViewStandingHome = gameDetailItem.ViewStandingHome;
                    gameItem.ViewStandingAway = gameDetailItem.ViewStandingAway;
                    gameItem.GameMinute = gameDetailItem.GameMinute;
                    gameItem.GoalMinute = gameDetailItem.GoalMinute;
                    // These three flags come from the local stat services, looked up by game id,
                    // not from the server detail.
                    gameItem.DeltaStatsActive = lastGoalStatsService.check(gameDetailItem.Id);
                    gameItem.MinStatsActive = minuteStatsService.check(gameDetailItem.Id);
                    gameItem.MinStatsActiveMin = minuteStatsService.checkMin(gameDetailItem.Id);
                    gameItem.Base = this;

                    // Whichever branch runs, the assignment after it leaves StatsRowHeight at 180
                    // + 265 = 445.
                    if (gameItem.HasStatsDelta)
                    {
                        StatsRowHeight = 400;
                    }
                    else
                    {
                        StatsRowHeight = 180;
                    }

                    StatsRowHeight = 180 + 265;

                    gamesList.Add(gameItem);

                    // Replacing Items with a new one-element list raises the change notice for the
                    // score card.
                    Items = gamesList;

                    // Time holds Unix seconds: they are added to the 1970 UTC epoch and converted
                    // to local time, so a Time of 3600 shows as 01.01.1970 01:00h in a UTC zone
                    // and 02:00h in a UTC+1 zone.
                    DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    DateTime dtLocal = dt.AddSeconds(Convert.ToDouble(gameDetailItem.Time)).ToLocalTime();

                    Date = $"{dtLocal.ToString("dd.MM.yyyy HH:mm")}h";
                    // The null-conditional chains leave Stadium, Round or Laegue null when the
                    // extra data or league is missing, instead of throwing.
                    Stadium = gameDetailItem.Extra?.Stadium_Data?.Name;
                    Round = gameDetailItem.Extra?.Round.ToString();
                    Laegue = gameDetailItem.League?.Name;

                    // Each processor checks its own section for null and leaves the previously
                    // bound data unchanged when the section is missing from this detail.
                    Process_LineUp(gameDetailItem);
                    Process_TeamsComparison(gameDetailItem);
                    Process_TimeLine(gameDetailItem);
                }
            }
            catch (Exception ex)
            {
                Task.Run(() => AnalyticsService.Report(ex));
				Console.WriteLine(ex.ToString());
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Logs the screen view, shows the push row only for admins, then switches auto reload on
        /// and loads once at once. Errors are reported and logged so the page still appears.
        /// </summary>
        protected override void ViewIsAppearing(object sender, System.EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            SendEventScreeView("GameDetailSite");

            try
            {
                if (AppService.IsAdmin)
                {
                    IsEnabledPushNotificationsButton = true;
                    PushNotificationRowHeight = 70;
                }
                else
                {
                    IsEnabledPushNotificationsButton = false;
                    PushNotificationRowHeight = 0;
                }

                // Must be set before AutoLoadGamesList: the first tick would otherwise find
                // reloading off and stop the new timer.
                AutoReloadisEnabled = true;

                AutoLoadGamesList();
                // This first load is not awaited; the timer's first reload follows after the
                // configured number of ticks.
                LoadGamesList();
            }
            catch (Exception ex)
            {
                Task.Run(() => AnalyticsService.Report(ex));
				Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Turning the flag off stops the timer on its next tick, and the counter restarts at zero
        /// for the next appearance.
        /// </summary>
        protected override void ViewIsDisappearing(object sender, System.EventArgs e)
        {
            AutoReloadisEnabled = false;
            autoReloadCounter = 0;
            // The setter ignores null, so clearing takes an empty list; the Clear after it acts on
            // that same new list.
            Items = new List<GameItem>();
            Items.Clear();
        }

        /// <summary>
        /// Shows the loading dialog, which the following LoadGamesList hides, and takes the game to
        /// show from initData. Errors are only reported, so the page still opens.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            UserDialogs.Instance.ShowLoading("Loading...");

            try
            {
                // An initData that is not a GameItem keeps any LiveGameItemParam set earlier; with
                // none at all, matchID stays unset.
                var gameItem = initData as GameItem;

                if (gameItem != null)
                {
                    LiveGameItemParam = gameItem;
                }

                if (LiveGameItemParam != null)
                {
                    matchID = LiveGameItemParam.Id.ToString();
                }

                // Only sets the flag; the timer itself is started by ViewIsAppearing or
                // ReloadDetailCommand.
                AutoReloadisEnabled = true;

            }
            catch (Exception ex)
            {
                Task.Run(() => AnalyticsService.Report(ex));
            }
        }

        /// <summary>
        /// Starts a one-second timer that reloads the detail whenever the counter reaches
        /// RefreshDetailIntervall. Each start takes a new number from autoReloadTimer, so only the
        /// latest timer keeps running.
        /// </summary>
        private void AutoLoadGamesList()
        {
            int timer = ++autoReloadTimer;
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                // A timer started later takes over.
                if (timer != autoReloadTimer)
                    return false;

                // Stops for good when reloading was switched off or the app has flagged a network
                // error; only a new AutoLoadGamesList call starts it again.
                if (AutoReloadisEnabled == false || App.NetworkError == true)
                {
                    AutoReloadisEnabled = false;
                    return false;
                }
              
                // The counter runs from 0 up to the interval, and the reload happens on the tick
                // after that, e.g. an interval of 10 reloads every 11 ticks, roughly every 11
                // seconds.
                if (autoReloadCounter >= restConfig.RefreshDetailIntervall)
                {
                    autoReloadCounter = 0;
                    // Not awaited, so the timer keeps ticking while the load is still running.
                    LoadGamesList();
                }
                else
                {
                    autoReloadCounter++;
                }

                return true; // runs again, or false to stop
            });
        }

        /// <summary>
        /// Builds the starting and substitute lineup rows, each row pairing one home and one away
        /// player, and adds 21 to the matching list height for every row. Nothing changes when the
        /// detail has no lineup.
        /// </summary>
        private void Process_LineUp(GameDetailItem gameDetailItem)
        {
            if (gameDetailItem.Lineup != null)
            {
                LineupStartingListViewHeight = 0;
                List<Model.StatItems_Lineup> statItems_Lineups = new List<Model.StatItems_Lineup>();

                // Home starters make the first rows, one each; a missing home side gives no rows.
                foreach (Startinglineup startinglineup in gameDetailItem.Lineup.Home?.Startinglineup ?? new List<Startinglineup>())
                {
                    Model.StatItems_Lineup statItems_Lineup = new Model.StatItems_Lineup
                    {
                        HomePlayerName = HttpUtility.HtmlDecode(startinglineup.Player?.Name),
                        HomePlayerShirtnumber = startinglineup.Shirtnumber.ToString()
                    };

                    statItems_Lineups.Add(statItems_Lineup);
                    LineupStartingListViewHeight += 21;
                }

                var startingLineup_AwayList = new List<Model.StatItems_Lineup>();

                // Away starters fill the away half of the row with the same index. When Away is
                // null the lifted comparison with null is false and the loop is skipped. Away
                // players beyond the home count get rows of their own with an empty home half.
                for (int i = 0; i <= gameDetailItem.Lineup.Away?.Startinglineup.Count - 1; i++)
                {
                    if (i <= statItems_Lineups.Count - 1)
                    {
                        statItems_Lineups[i].AwayPlayerName = HttpUtility.HtmlDecode(gameDetailItem.Lineup.Away.Startinglineup[i].Player?.Name);
                        statItems_Lineups[i].AwayPlayerShirtnumber = gameDetailItem.Lineup.Away.Startinglineup[i].Shirtnumber.ToString();
                    }
                    else
                    {
                        var startingLineup_Away = new Model.StatItems_Lineup
                        {
                            HomePlayerName = string.Empty,
                            HomePlayerShirtnumber = string.Empty,
                            AwayPlayerName = HttpUtility.HtmlDecode(gameDetailItem.Lineup.Away.Startinglineup[i].Player?.Name),
                            AwayPlayerShirtnumber = gameDetailItem.Lineup.Away.Startinglineup[i].Shirtnumber.ToString()
                        };
                        startingLineup_AwayList.Add(startingLineup_Away);
                        LineupStartingListViewHeight += 21;
                    }
                }

                // The extra away rows go after all shared rows, e.g. 11 home and 12 away starters
                // give 11 shared rows plus one away-only row: 12 rows and a height of 252.
                if (startingLineup_AwayList.Count > 0)
                {
                    foreach (var item in startingLineup_AwayList)
                    {
                        statItems_Lineups.Add(item);
                    }
                }

                // The lineup counts as present when there is at least one starting row from either
                // side; substitutes alone don't count.
                if (statItems_Lineups.Count > 0)
                {
                    HasLineup = true;
                    NoLineup = false;
                }
                else
                {
                    HasLineup = false;
                    NoLineup = true;
                }

                StatItems_StartLineup = statItems_Lineups;

                // Substitutes use the same pairing: home rows first, away names by index, surplus
                // away players appended, with 21 per row.
                LineupSubstitutesListViewHeight = 0;
                List<Model.StatItems_Lineup> substitutionLineups = new List<Model.StatItems_Lineup>();

                foreach (Startinglineup substitute in gameDetailItem.Lineup.Home?.Substitutes ?? new List<Startinglineup>())
                {
                    Model.StatItems_Lineup substitutionLineup = new Model.StatItems_Lineup
                    {
                        HomePlayerName = HttpUtility.HtmlDecode(substitute.Player?.Name),
                        HomePlayerShirtnumber = substitute.Shirtnumber.ToString()
                    };

                    substitutionLineups.Add(substitutionLineup);
                    LineupSubstitutesListViewHeight += 21;
                }

                var substitutionLineupsList_AwayList = new List<Model.StatItems_Lineup>();

                for (int j = 0; j <= gameDetailItem.Lineup.Away?.Substitutes.Count - 1; j++)
                {
                    if (j <= substitutionLineups.Count - 1)
                    {
                        substitutionLineups[j].AwayPlayerName = HttpUtility.HtmlDecode(gameDetailItem.Lineup.Away.Substitutes[j].Player?.Name);
                        substitutionLineups[j].AwayPlayerShirtnumber = gameDetailItem.Lineup.Away.Substitutes[j].Shirtnumber.ToString();
                    }
                    else
                    {

                        var substitutionLineup_Away = new Model.StatItems_Lineup
                        {
                            HomePlayerName = string.Empty,
                            HomePlayerShirtnumber = string.Empty,
                            AwayPlayerName = HttpUtility.HtmlDecode(gameDetailItem.Lineup.Away.Substitutes[j].Player?.Name),
                            AwayPlayerShirtnumber = gameDetailItem.Lineup.Away.Substitutes[j].Shirtnumber.ToString()
                        };
                        substitutionLineupsList_AwayList.Add(substitutionLineup_Away);
                        LineupSubstitutesListViewHeight += 21;
                    }
                }

                if (substitutionLineupsList_AwayList.Count > 0)
                {
                    foreach (var item in substitutionLineupsList_AwayList)
                    {
                        substitutionLineups.Add(item);
                    }
                }

                StatItems_SubstitutionLineup = substitutionLineups;
            }
        }

        /// <summary>
        /// Turns the timeline into icon rows in reverse list order and sums their heights. Nothing
        /// changes when the detail has no timeline.
        /// </summary>
        private void Process_TimeLine(GameDetailItem gameDetailItem)
        {
            if (gameDetailItem.Timeline != null)
            {
                // The timeline pass also records the game id as FavoritId.
                FavoritId = gameDetailItem.Id;
                TimeLineListViewHeight = 0;
                List<StatItem_TimeLine> statItems_TimeLine = new List<StatItem_TimeLine>();

                string timelineGoalIconSource = "TimeLineGoal.png";
                string timelineCornerIconSource = "TimeLineCorner.png";

                // Only the goal and corner icons have light-theme variants; the other icons are
                // the same for both themes.
                if (AppService.SelectedThemeString == "Light")
                {
                    timelineGoalIconSource = "DeltaBallLight.png";
                    timelineCornerIconSource = "CornerIconLight.png";
                }

                // Walking from the last entry to the first puts the last timeline entry at the top
                // of the shown list.
                for (int i = gameDetailItem.Timeline.Count - 1; i >= 0; i--)
                {
                    Timeline timeline = gameDetailItem.Timeline[i];

                    StatItem_TimeLine statItem_TimeLine = new StatItem_TimeLine
                    {
                        EventType = App.StatTimeLineType.NotSet,
                        EventIconSource = null,
                        Time = timeline.Time,
                        Message = HttpUtility.HtmlDecode(timeline.Message)
                    };

                    // Start, halftime, second-half start and end rows add 55 to the height, all
                    // other known events 45, e.g. START, GOAL, END gives 155. A null or unknown
                    // event falls to default and adds nothing.
                    switch (timeline.Event?.ToUpper())
                    {
                        case "START":
                            statItem_TimeLine.EventType = App.StatTimeLineType.StartGame;
                            statItem_TimeLine.EventIconSource = "TimeLineCircle.png";
                            TimeLineListViewHeight += 55;
                            break;

                        case "HALFTIME":
                            statItem_TimeLine.EventType = App.StatTimeLineType.HalfTime;
                            statItem_TimeLine.EventIconSource = "TimeLineCircle.png";
                            TimeLineListViewHeight += 55;
                            break;
                        // The second-half start gets the same HalfTime type and icon as HALFTIME.
                        case "START2HALF":  
                            statItem_TimeLine.EventType = App.StatTimeLineType.HalfTime;
                            statItem_TimeLine.EventIconSource = "TimeLineCircle.png";
                            TimeLineListViewHeight += 55;
                            break;
                        case "END":
                            statItem_TimeLine.EventType = App.StatTimeLineType.EndGame;
                            statItem_TimeLine.EventIconSource = "TimeLineCircle.png";
                            TimeLineListViewHeight += 55;
                            break;

                        case "GOAL":
                            statItem_TimeLine.EventType = App.StatTimeLineType.Goal;
                            statItem_TimeLine.EventIconSource = timelineGoalIconSource;
                            TimeLineListViewHeight += 45;
                            break;

                        case "SUBSTITUTION":
                            statItem_TimeLine.EventType = App.StatTimeLineType.Substitution;
                            statItem_TimeLine.EventIconSource = "TimeLineSubstitute.png";
                            TimeLineListViewHeight += 45;
                            break;
                        case "CORNER":
                            statItem_TimeLine.EventType = App.StatTimeLineType.Corner;
                            statItem_TimeLine.EventIconSource = timelineCornerIconSource;
                            TimeLineListViewHeight += 45;
                            break;
                        case "RED":
                            statItem_TimeLine.EventType = App.StatTimeLineType.RedCard;
                            statItem_TimeLine.EventIconSource = "TimeLineRedCard.png";
                            TimeLineListViewHeight += 45;
                            break;
                        case "YELLOW":
                            statItem_TimeLine.EventType = App.StatTimeLineType.YellowCard;
                            statItem_TimeLine.EventIconSource = "TimeLineYellowCard.png";
                            TimeLineListViewHeight += 45;
                            break;
                        case "YELLOWRED":
                            statItem_TimeLine.EventType = App.StatTimeLineType.YellowRedCard;
                            statItem_TimeLine.EventIconSource = "TimeLineYellowRedCard.png";
                            TimeLineListViewHeight += 45;
                            break;
                        // Unknown events keep the NotSet type with an empty icon but are still
                        // added as rows.
                        default:
                            statItem_TimeLine.EventIconSource = string.Empty;
                            break;
                    }
                    statItems_TimeLine.Add(statItem_TimeLine);
                }

                StatItems_TimeLine = statItems_TimeLine;
            }
        }

        /// <summary>
        /// Builds one comparison bar per stats key and sizes the list at 46 plus 49 per key.
        /// Nothing changes when the detail has no stats.
        /// </summary>
        private void Process_TeamsComparison(GameDetailItem gameDetailItem)
        {
            if (gameDetailItem.Stats != null)
            {

                // In the light theme both colours are white, so the bars differ only in width and
                // placement there.
                string barBgColor = "#000000";
                string barFgColor = "#FFFFFF";

                if (AppService.SelectedThemeString == "Light")
                {
                    barBgColor = "#FFFFFF";
                    barFgColor = "#FFFFFF";
                }

                var statItems = new List<StatItem_TeamsComparison>();
                TeamsComparisonListViewHeight = 46;

                foreach (var key in gameDetailItem.Stats.Keys)
                {
                    // Each stats entry holds the home value at index 0 and the away value at index
                    // 1; the key text goes through the translation table for display.
                    var statItems_TeamsComparison = new StatItem_TeamsComparison
                    {
                        Key = TranslationTables.Translate(key),
                        HomeValue = gameDetailItem.Stats[key][0].ToString(),
                        AwayValue = gameDetailItem.Stats[key][1].ToString(),
                        BarShowHome = false,
                        BarShowAway = false,
                        BarHomeColorValue = "#8FFF00",
                        BarAwayColorValue = "#D0D3D9"
                    };

                    // The leading side, or home on a tie, gets the background colour and the bar
                    // anchors to its side; a trailing side at zero is also given the background
                    // colour.
                    if (gameDetailItem.Stats[key][0] >= gameDetailItem.Stats[key][1])
                    {
                        statItems_TeamsComparison.BarHomeColorValue = barBgColor;
                        statItems_TeamsComparison.BarAwayColorValue = barFgColor;

                        statItems_TeamsComparison.BarShowHome = true;

                        statItems_TeamsComparison.BarHorizontalOptions = LayoutOptions.StartAndExpand;

                        if (gameDetailItem.Stats[key][1] == 0)
                        {
                            statItems_TeamsComparison.BarAwayColorValue = barBgColor;
                        }

                    }
                    else
                    {
                        statItems_TeamsComparison.BarHomeColorValue = barFgColor;
                        statItems_TeamsComparison.BarAwayColorValue = barBgColor;

                        statItems_TeamsComparison.BarShowAway = true;

                        statItems_TeamsComparison.BarHorizontalOptions = LayoutOptions.EndAndExpand;
                        if (gameDetailItem.Stats[key][0] == 0)
                        {
                            statItems_TeamsComparison.BarHomeColorValue = barBgColor;
                        }
                    }

                    statItems_TeamsComparison.StatType = App.StatTeamsComparisonType.Percent;

                    // With both values at zero the row becomes the Empty type and both sides take
                    // the foreground colour.
                    if (gameDetailItem.Stats[key][0] == 0 && gameDetailItem.Stats[key][1] == 0)
                    {
                        statItems_TeamsComparison.StatType = App.StatTeamsComparisonType.Empty;

                        statItems_TeamsComparison.BarHomeColorValue = barFgColor;
                        statItems_TeamsComparison.BarAwayColorValue = barFgColor;
                    }

                    // The bar's full width is the screen width less 32.
                    var maxScreenWith = App.ScreenWidth - 32;

                    statItems_TeamsComparison.MaxScreenWidth = maxScreenWith;

                    double valueHome = 0;
                    double valueAway = 0;

                    // Possession values are already percentages, so they are shown with a % sign
                    // and used as shares directly.
                    if (key.ToUpper() == "POSSESSION_RT")
                    {
                        statItems_TeamsComparison.HomeValue = gameDetailItem.Stats[key][0] + "%";
                        statItems_TeamsComparison.AwayValue = gameDetailItem.Stats[key][1] + "%";

                        valueHome = gameDetailItem.Stats[key][0];
                        valueAway = gameDetailItem.Stats[key][1];
                    }
                    else
                    {
                        // Other stats become each side's share of their sum, e.g. 6 shots against
                        // 2 give shares of 75 and 25.
                        long sum = gameDetailItem.Stats[key][0] + gameDetailItem.Stats[key][1];
                        valueHome = (100d / sum) * gameDetailItem.Stats[key][0];
                        valueAway = (100d / sum) * gameDetailItem.Stats[key][1];
                    }

                    // The bar width follows the larger share less 6: with a full width of 400 and
                    // shares of 75 and 25, it is 4 × 75 − 6 = 294.
                    if (valueHome >= valueAway)
                    {
                        statItems_TeamsComparison.PercentageValueHome = ((maxScreenWith / 100) * valueHome) - 6;
                    }
                    else
                    {
                        statItems_TeamsComparison.PercentageValueHome = ((maxScreenWith / 100) * valueAway) - 6;
                    }

                    // Small shares can drive the width below zero, e.g. a 1 percent share on a
                    // full width of 400 gives 4 − 6 = −2, so it is clamped to 0.
                    if (statItems_TeamsComparison.PercentageValueHome < 0)
                    {
                        statItems_TeamsComparison.PercentageValueHome = 0;
                    }


                    // When either side is zero the bar spans the full width, replacing whatever
                    // the share arithmetic gave, including a sum of zero.
                    if (gameDetailItem.Stats[key][0] == 0 || gameDetailItem.Stats[key][1] == 0)
                    {
                        statItems_TeamsComparison.PercentageValueHome = maxScreenWith;
                    }

                    // Each stats row adds 49 to the 46 set above, so five keys give 46 + 5 × 49 =
                    // 291.
                    TeamsComparisonListViewHeight += 49;

                    statItems.Add(statItems_TeamsComparison);
                }

                StatItems_TeamsComparison = statItems;
            }
        }
    }
}
