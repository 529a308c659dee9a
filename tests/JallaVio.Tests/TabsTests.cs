/*
 * Tests the phone app's tabs against a local backend. Each async test starts a backend and a
 * confirmed account, logs a phone in, drives it with text commands and checks the text screen that
 * comes back. Row, Section and Boxes cut that text into list rows, ranges and form letters.
 * KickOffDay turns seed offsets in minutes into calendar days, so day counts and headings are
 * worked out at run time rather than fixed. One test drives NextPageModel directly, with a
 * navigation object that records pushes. The favourites test fills storage before the phone
 * starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using EvteFen.Model.Json;
using EvteFen.Services;
using FreshMvvm;
using JallaVio.Model;
using JallaVio.Model.REST;
using JallaVio.Model.REST.Config;
using JallaVio.Services;
using Xunit;

namespace JallaVio.Tests
{
    /// <summary>
    /// The upcoming, multicheck, favourites and history tabs on the phone, against the backend
    /// stand-in (seed games with kick-offs relative to its start).
    /// </summary>
    public class TabsTests
    {
        public TabsTests()
        {
            // xUnit builds a new instance for every test, so this runs before each one.
            FormsPlatform.Ensure();
        }

        /// <summary>The list row (or group heading) that shows the text.</summary>
        static string Row(string screen, string text)
            => screen.Split(Environment.NewLine + "  - ").Single(row => row.Contains(text));

        /// <summary>The screen from one text up to another.</summary>
        static string Section(string screen, string from, string to)
        {
            // If from is absent, start is -1 and Substring throws; the end is looked for only
            // after start, so the first to following from closes the section, and a missing to
            // also throws.
            int start = screen.IndexOf(from);
            return screen.Substring(start, screen.IndexOf(to, start) - start);
        }

        /// <summary>The form boxes (w/d/l) of a row: home team first, then away team.</summary>
        static string Boxes(string row)
            => string.Join(" ", row.Split(Environment.NewLine).Select(l => l.Trim()).Where(l => l is "w" or "d" or "l"));

        /// <summary>
        /// Offsets are minutes from now and Date drops the time: 1470 minutes is 24 h 30 min, so at
        /// 10:00 it falls tomorrow but after 23:30 the day after.
        /// </summary>
        static DateTime KickOffDay(int offsetMinutes) => DateTime.Now.AddMinutes(offsetMinutes).Date;

        [Fact]
        public async Task Upcoming_games_are_counted_and_listed_by_day_with_the_last_three_results_of_both_teams()
        {
            using var backend = new Backend();
            var email = await Accounts.Confirmed(backend);
            using var phone = Accounts.Subscriber();
            Accounts.LogIn(phone, email);
            // Kick-off offsets in minutes of the upcoming seed games the expected counts are built
            // from.
            var upcoming = new[] { 20, 45, 90, 150, 180, 1470, 1560, 1680, 1800, 1920 };
            // At 10:00 the offsets 20 to 180 fall today (5) and 1470 to 1920 (up to 32 h, 18:00)
            // fall tomorrow (5); near midnight games move between days, so the counts are
            // computed.
            int On(DateTime day) => upcoming.Count(offset => KickOffDay(offset) == day);

            var today = phone.Do("tab Upcoming");
            Assert.Contains("<Today (" + On(DateTime.Today) + ")>", today);
            Assert.Contains("<Tomorrow (" + On(DateTime.Today.AddDays(1)) + ")>", today);
            // Three boxes for the home team, then three for the away team.
            Assert.Equal("l l d w d l", Boxes(Row(today, "IRONMOOR CITY")));
            Assert.DoesNotContain("GLASSHAVEN FC", today);

            // Tomorrow's group replaces today's, so today's rows are gone.
            var tomorrow = phone.Do("tap Tomorrow");
            Assert.Equal("d w l w d w", Boxes(Row(tomorrow, "GLASSHAVEN FC")));
            Assert.DoesNotContain("IRONMOOR CITY", tomorrow);
        }

        /// <summary>Records where a page model navigates to.</summary>
        sealed class Navigation : IPageModelCoreMethods
        {
            /// <summary>
            /// Page model types in the order they were pushed.
            /// </summary>
            public readonly List<Type> Pushed = new List<Type>();
            /// <summary>
            /// Forwards to the data overload, so pushes without data are recorded too.
            /// </summary>
            public Task PushPageModel<T>(bool animate = true) where T : FreshBasePageModel => PushPageModel<T>(null);
            public Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel { Pushed.Add(typeof(T)); return Task.CompletedTask; }
            /// <summary>
            /// Pops only complete; this test checks pushes alone.
            /// </summary>
            public Task PopPageModel(bool modal = false, bool animate = true) => Task.CompletedTask;
            public Task PopToRoot(bool animate) => Task.CompletedTask;
        }

        [Fact]
        public void The_form_table_tab_offers_a_light_user_the_purchase_page()
        {
            var navigation = new Navigation();
            // Null is passed for the other dependencies; only the tab table command runs here.
            var upcoming = new NextPageModel(new RealmDatabaseService(), null, UserDialogs.Instance, null, null, null, null) { CoreMethods = navigation };
            // A static setting, so it has to be in place before the command runs.
            AppService.PurchaseSate = AppService.PurchaseStates.Light;

            upcoming.TabTableChangeCommand.Execute(null);

            // Exactly one push, and it goes to the purchase page.
            Assert.Equal(new[] { typeof(PurchasePageModel) }, navigation.Pushed);
            Assert.False(upcoming.TabTableIndicatorVisible);
        }

        [Fact]
        public async Task The_multicheck_lists_its_games_and_its_badge_counts_them()
        {
            using var backend = new Backend();
            var email = await Accounts.Confirmed(backend);
            using var phone = Accounts.Subscriber();
            Accounts.LogIn(phone, email);

            var screen = phone.Do("tab Multicheck");
            Assert.Contains("STONEGATE ROVERS", screen);
            Assert.Contains("OAKHOLLOW SC", screen);
            Assert.Contains("SILVERFEN UNITED", screen);
            // Only games on the multicheck list appear.
            Assert.DoesNotContain("KESTREL BAY FC", screen);

            // The badge asks the backend once a minute.
            Assert.Contains("Multicheck" + Environment.NewLine + "3" + Environment.NewLine, phone.Do("wait " + new RestConfig().BadgeRefreshIntervall));
        }

        [Fact]
        public async Task Favourites_show_combinations_and_single_games_with_saved_scores_drop_finished_ones_and_can_be_removed()
        {
            using var backend = new Backend();
            var email = await Accounts.Confirmed(backend);
            // Combinations have no maker in the app: they are in the phone's storage from an earlier
            // session, with finished games (7201, 7202) and running ones (7104, 7105).
            var data = Path.Combine(Path.GetTempPath(), "jallavio-phone-" + Guid.NewGuid().ToString("N"));
            // HOME is set before the service is made, and the phone gets the same folder, so both
            // use one store.
            Environment.SetEnvironmentVariable("HOME", data);
            var stored = new FavoritService(new RealmDatabaseService());
            stored.AddSingleGame("7202", new GameItem { Ss = "1-1", Timer = new TimerModel { Tm = 71 } });
            // Per the assertions below, the lists holding only finished games (first and third)
            // are gone, the second shows as Combo 1 and the fourth as Combo 2.
            stored.AddCombiGames(new List<FavoritItem> { new FavoritItem { key = "7201" }, new FavoritItem { key = "7202" } });
            stored.AddCombiGames(new List<FavoritItem> { new FavoritItem { key = "7104", scoreSaved = "20' - 0-0" }, new FavoritItem { key = "7201", scoreSaved = "67' - 1-1" } });
            stored.AddCombiGames(new List<FavoritItem> { new FavoritItem { key = "7202" } });
            stored.AddCombiGames(new List<FavoritItem> { new FavoritItem { key = "7105", scoreSaved = "30' - 1-0" } });
            using var phone = Accounts.Subscriber(data);
            Accounts.LogIn(phone, email);
            // This single game is added on the phone, next to the stored single 7202.
            Assert.Contains("toast: Added to favorites", phone.Do("tap FavoriteIcon"));

            var screen = phone.Do("tab Favorites");
            var combo1 = Section(screen, "- Combo 1", "- Combo 2");
            Assert.Contains("OAKHOLLOW SC", combo1);
            Assert.Contains("20' - 0-0", combo1);
            Assert.Contains("CINDERMILL TOWN", combo1);
            Assert.Contains("67' - 1-1", combo1);
            var combo2 = Section(screen, "- Combo 2", "- Single games");
            Assert.Contains("SILVERFEN UNITED", combo2);
            Assert.Contains("30' - 1-0", combo2);
            Assert.DoesNotContain("AMBERFIELD UNITED", screen);
            // The single-games part ends where the tab label "Favorites" starts its own line.
            var singles = Section(screen, "- Single games", Environment.NewLine + "Favorites");
            // Only one saved score, such as "71' - 1-1", is left among the single games.
            Assert.Single(Regex.Matches(singles, "\\d\\d' - \\d+-\\d+"));

            screen = phone.Do("tap Remove");
            Assert.Contains("toast: Removed from favorites", screen);
            // After removal the remaining combination is numbered Combo 1.
            Assert.Contains("SILVERFEN UNITED", Section(screen, "- Combo 1", "- Single games"));
            Assert.DoesNotContain("OAKHOLLOW SC", screen);
            Assert.DoesNotContain("Combo 2", screen);
        }

        [Fact]
        public async Task The_tip_history_shows_day_headings_tip_and_goal_minutes_and_whether_each_tip_was_right()
        {
            using var backend = new Backend();
            var email = await Accounts.Confirmed(backend);
            using var phone = Accounts.Subscriber();
            Accounts.LogIn(phone, email);

            var screen = phone.Do("tab Watched bets");
            // The finished games with a tip, newest first.
            var kickOffs = new[] { -180, -300, -1560, -1800, -3000, -3120, -4200, -4320 };
            // Offsets older than yesterday also map to the last label: at 10:00, -4200 (70 h)
            // falls three days back but is still "Day before yesterday".
            string Heading(int offset) => KickOffDay(offset) == DateTime.Today ? "Today" : KickOffDay(offset) == DateTime.Today.AddDays(-1) ? "Yesterday" : "Day before yesterday";
            var headings = screen.Split(Environment.NewLine).Select(l => l.Trim()).Where(l => l is "- Today" or "- Yesterday" or "- Day before yesterday");
            // Distinct keeps first-seen order. Because the offsets are newest first, at 10:00 this
            // gives Today (-180, -300), Yesterday (-1560, -1800) and Day before yesterday;
            // Substring(2) strips the "- " prefix.
            Assert.Equal(kickOffs.Select(Heading).Distinct(), headings.Select(h => h.Substring(2)));
            var hit = Row(screen, "CINDERMILL TOWN");
            Assert.Contains("LiveTip 67' (1:1)", hit);
            Assert.Contains("Goal 75' (2:1)", hit);
            Assert.Contains("Correct", hit);
            var miss = Row(screen, "AMBERFIELD UNITED");
            Assert.Contains("LiveTip 71' (1:1)", miss);
            Assert.Contains("Incorrect", miss);
            // A tip on a second-half goal shows its condition next to the goal minute and score.
            Assert.Contains("LiveTip 46': Goal in the 2nd half | Goal 58' (1:1)", Row(screen, "DUSKWOOD CITY"));
        }

        [Fact]
        public async Task A_user_without_the_store_subscription_gets_the_subscription_page_on_every_tab()
        {
            using var backend = new Backend();
            var email = await Accounts.Confirmed(backend);
            // A plain PhoneHost has no store subscription, unlike Accounts.Subscriber.
            using var phone = new PhoneHost();

            Assert.Contains("== SubscriptionPage", Accounts.LogIn(phone, email));
            foreach (var tab in new[] { "Upcoming", "Multicheck", "Favorites", "Watched bets" })
            {
                var screen = phone.Do("tab " + tab);
                // The tab is marked as selected, yet its content is the subscription page.
                Assert.Contains("[" + tab + "]", screen);
                Assert.Contains("== SubscriptionPage", screen);
            }
        }
    }
}

