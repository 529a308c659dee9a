using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using EvteFen.Model.Login;
using EvteFen.Services;
using JallaVio.DataTemplates.GameOverview;
using JallaVio.Interfaces;
using JallaVio.Model.REST;
using JallaVio.Model.REST.DynamicContent;
using JallaVio.Services;
using Xamarin.Forms;
using Xunit;

namespace JallaVio.Tests
{
    /// <summary>
    /// The live tab: the backend's live games for a subscriber, favourites, auto reload and search;
    /// and the rules of its trial banner and tip box.
    /// </summary>
    public class LiveTests
    {
        /// <summary>
        /// One live game row as the phone renders it: home team, score and away team, upper case
        /// and separated by two spaces.
        /// </summary>
        const string Mossbank = "MOSSBANK ROVERS  1-2  TIDEWATER ATHLETIC";

        [Fact]
        public async Task A_subscriber_sees_the_live_games_and_a_starred_game_stays_marked_after_a_restart()
        {
            using var backend = new Backend();
            var email = await Accounts.Confirmed(backend);
            string data;
            // The first phone is disposed, and so quits, before the second one starts on the same
            // data folder.
            using (var phone = Accounts.Subscriber())
            {
                phone.Do("type E-mail " + email);
                phone.Do("type Password Secret1");
                phone.Do("tap Log in");
                Assert.Contains("-- dialog: Welcome --", phone.Do("back"));
                var screen = phone.Do("tap OK");
                Assert.Contains("== LiveOverviewPage", screen);
                Assert.Contains(Mossbank, screen);
                Assert.Contains("KESTREL BAY FC  0-0  HARBORVIEW FC", screen);
                // Each of the six live games starts with an unstarred icon. The tap below stars
                // the first of them, Mossbank, which is why five remain after the restart.
                Assert.Equal(6, Regex.Matches(screen, @"\[FavoriteDark\.png\]").Count);

                Assert.Contains("toast: Added to favorites", phone.Do("tap FavoriteDark.png"));
                phone.Do("tab Upcoming");
                // Leaving the tab and coming back shows no dialog, so the welcome dialog is not
                // repeated.
                Assert.DoesNotContain("-- dialog", phone.Do("tab Live games"));
                data = phone.DataFolder;
            }
            // The restart reuses the data folder, so the favourite saved in the first run is read
            // from the store again.
            using var again = Accounts.Subscriber(data);
            var first = Accounts.LogIn(again, email);
            Assert.Matches(@"\[FavoritSelected\.png\]\s+" + Mossbank, first);
            Assert.Equal(5, Regex.Matches(first, @"\[FavoriteDark\.png\]").Count);
        }

        [Fact]
        public async Task The_live_list_reloads_itself_and_shows_the_next_minute()
        {
            using var backend = new Backend();
            var email = await Accounts.Confirmed(backend);
            using var phone = Accounts.Subscriber();
            var before = Accounts.LogIn(phone, email);
            // Reads the current minute of the Riverbend Championship game from text such as "-
            // 34'".
            int minute = int.Parse(Regex.Match(before, @"- (\d+)'\s+Riverbend Championship").Groups[1].Value);

            var after = phone.Do("wait 65");

            // Once more than a minute has passed, the list reloads on its own, so minute 34
            // becomes "- 35'".
            Assert.Matches("- " + (minute + 1) + @"'\s+Riverbend Championship", after);
        }

        [Fact]
        public async Task Search_lists_the_teams_or_leagues_that_match_and_their_live_games()
        {
            using var backend = new Backend();
            var email = await Accounts.Confirmed(backend);
            using var phone = Accounts.Subscriber();
            Accounts.LogIn(phone, email);

            phone.Do("tap search.png");
            // Typing in the search bar lists every matching team as a "- Name" row; "rovers"
            // matches two of them.
            var teams = phone.Do("type SearchBar rovers");
            Assert.Contains("- Mossbank Rovers", teams);
            Assert.Contains("- Stonegate Rovers", teams);
            // Choosing a team narrows the results to that team's live games, so Mossbank's game is
            // not shown.
            var games = phone.Do("tap Stonegate Rovers");
            Assert.Contains("STONEGATE ROVERS  1-0  IRONMOOR CITY", games);
            Assert.DoesNotContain(Mossbank, games);

            // Switches the search from teams to leagues. A league lists all of its live games, and
            // text that matches nothing shows "No results found".
            phone.Do("tap League");
            phone.Do("type SearchBar northland");
            var league = phone.Do("tap Northland Premier Division");
            Assert.Contains(Mossbank, league);
            Assert.Contains("KESTREL BAY FC  0-0  HARBORVIEW FC", league);
            Assert.Contains("No results found", phone.Do("type SearchBar nowhere"));
        }

        static LiveTests()
        {
            // The platform must run before the in-process tests, because it registers IDatabase
            // with the container and loads the texts that page models read.
            FormsPlatform.Ensure();
        }

        [Fact]
        public void A_search_whose_server_answer_fails_shows_no_results()
        {
            // A DispatchProxy of DetailTests.OneGame stands in for the REST service; the test name
            // treats its answer to the search as a failure.
            var nothing = DispatchProxy.Create<IRESTService, DetailTests.OneGame>();
            var search = new SearchPageModel(new RealmDatabaseService(), nothing, null, null, new LastGoalStatsService(), new MinuteStatsService());

            // Setting the text starts the search. The assertion runs straight after, so the flag
            // must already be set when the setter returns.
            search.SearchText = "rovers";

            Assert.True(search.IsVisibleNoFilteredListView);
        }

        static LiveOverviewPageModel LivePageModel()
        {
            // The login service and the remote repository share one PropertiesService, so both see
            // the same stored properties.
            var properties = new PropertiesService();
            var login = new LoginService(properties);
            return new LiveOverviewPageModel(new RealmDatabaseService(), new RESTService(new RemoteRepository(properties), login), UserDialogs.Instance,
                new FavoritService(new RealmDatabaseService()), null, new LastGoalStatsService(), new MinuteStatsService(), login, properties);
        }

        /// <summary>The header of the live list after a reload, for a trial that started some minutes ago.</summary>
        static LiveOverviewPageModel AfterReload(AppService.PurchaseStates state, int trialStartedMinutesAgo, bool isTrial)
        {
            App.HasInAppPurchase = true;
            AppService.PurchaseSate = state;
            // A premium purchase expires 30 days ahead and any other purchase expired a day ago,
            // which keeps the banner rules tied to the state passed in.
            AppService.Purchase = new Purchase { PurchaseDateExpired = DateTime.UtcNow.AddDays(state == AppService.PurchaseStates.Premium ? 30 : -1) };
            // The config allows a trial of 59 minutes. A trial that began 10 minutes ago therefore
            // shows "Trial: 49 min left" (59 − 10).
            AppService.DynamicConfig = new DynamicConfigModel { Version = 1, TrialMode = new TrialModeConfig { time = 59 } };
            AppService.TrialMode = new TrialMode { TrialDateExpired = DateTime.Now.AddMinutes(-trialStartedMinutesAgo), IsTrial = isTrial };
            var pageModel = LivePageModel();
            pageModel.ReloadOverviewCommand.Execute(null);
            // Auto reload is turned off after the one reload, so no later reload changes the
            // header being checked.
            pageModel.AutoReloadisEnabled = false;
            return pageModel;
        }

        [Fact]
        public void The_trial_label_counts_down_the_trial_and_the_purchase_banner_follows_it()
        {
            var inTrial = AfterReload(AppService.PurchaseStates.Light, 10, true);
            Assert.True(inTrial.IsVisibleTrialMode);
            Assert.False(inTrial.IsVisiblePurchaseBanner);
            Assert.Equal("Trial: 49 min left", inTrial.TrialModeLabel);

            // 120 minutes is beyond the 59-minute trial, so the trial label is hidden, the
            // purchase banner is shown, and the state stays Light.
            var trialOver = AfterReload(AppService.PurchaseStates.Light, 120, true);
            Assert.False(trialOver.IsVisibleTrialMode);
            Assert.True(trialOver.IsVisiblePurchaseBanner);
            Assert.Equal(AppService.PurchaseStates.Light, AppService.PurchaseSate);

            // A premium purchase with an expiry in the future shows neither the trial label nor
            // the banner.
            var premium = AfterReload(AppService.PurchaseStates.Premium, 120, false);
            Assert.False(premium.IsVisibleTrialMode);
            Assert.False(premium.IsVisiblePurchaseBanner);
        }

        /// <summary>
        /// The card of a running game as the live list's template selector prepares it; a game
        /// without a minute has no timer, and one without a notified minute no notification.
        /// </summary>
        static GameItem Card(AppService.PurchaseStates state, long? minute, long home, long away, string notifiedMinute = "72")
        {
            // The purchase state is process-wide and the selector reads it, so it is set first for
            // every card.
            AppService.PurchaseSate = state;
            var game = new GameItem
            {
                Id = "1", Time_Status = "1", Ss = "0-0", Timer = minute == null ? null : new TimerModel { Tm = minute.Value },
                CalculationAppView = new CalculationViewModel { TotalPercentHome = home, TotalPercentAway = away },
                Notification = notifiedMinute == null ? null : new NotificationModel { notificationIsSendMinute = notifiedMinute },
                Standing = new StandingArrayModel(),
            };
            // Choosing a template for the game also fills in the card's display fields, and those
            // are what the tests read.
            new HomeAwayGameSelector().SelectTemplate(game, new ListView { ItemsSource = new List<GameItem> { game } });
            return game;
        }

        [Fact]
        public void The_tip_box_shows_premium_users_the_tip_and_its_colour_and_light_users_premium_only()
        {
            // Minute 30 with a home value of 75 gives a green bar and a two-digit percentage such
            // as "75 %".
            var strong = Card(AppService.PurchaseStates.Premium, 30, 75, 0);
            Assert.Equal("green", strong.CellBalkenColor);
            Assert.Matches(@"^\d\d %$", strong.BoxHomePercentageValue);

            // An away value of 40 with home 0 gives orange instead of green.
            Assert.Equal("orange", Card(AppService.PurchaseStates.Premium, 30, 0, 40).CellBalkenColor);

            // At minute 80 the bar turns red and the box reads "Checking result" instead of a tip.
            var late = Card(AppService.PurchaseStates.Premium, 80, 75, 0);
            Assert.Equal("red", late.CellBalkenColor);
            Assert.Equal("Checking result", late.BoxCalculationText);

            // At minute 75, a game notified at minute 72 shows "Tip 72'". Without a notified
            // minute it shows just "Tip", and the raw value "100" goes to PercendReal.
            Assert.Equal("Tip 72'", Card(AppService.PurchaseStates.Premium, 75, 100, 0).BoxHomePercentageValue);
            var unnotified = Card(AppService.PurchaseStates.Premium, 75, 100, 0, notifiedMinute: null);
            Assert.Equal(("Tip", "100"), (unnotified.BoxHomePercentageValue, unnotified.PercendReal));
            // A game with no timer is still "Analysing...", and minute 10 is too early for an
            // analysis.
            Assert.Equal("Analysing...", Card(AppService.PurchaseStates.Premium, null, 75, 0).GameAnalyse);
            Assert.Equal("Too early for an analysis", Card(AppService.PurchaseStates.Premium, 10, 75, 0).BoxCalculationText);

            // A Light user gets "Premium only" in the box and an empty percentage.
            var light = Card(AppService.PurchaseStates.Light, 30, 75, 0);
            Assert.Equal("Premium only", light.BoxCalculationText);
            Assert.Equal("", light.BoxHomePercentageValue);
        }
    }
}
