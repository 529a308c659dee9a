/*
 * Tests the game detail page in two ways. The phone tests log a subscriber phone in against a
 * Backend process and read the rendered screen text of known games. The page model tests build a
 * GameDetailPageModel through the Detail subclass, whose REST service is a OneGame proxy answering
 * with a prepared GameDetailItem, run its load and check the rows it derives for the timeline, the
 * teams comparison and the lineups. Loaded is the shared setup for those, and it sets the static
 * theme before each load.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using JallaVio.Interfaces;
using JallaVio.Model.REST;
using JallaVio.Services;
using Xunit;

namespace JallaVio.Tests
{
    /// <summary>
    /// The game detail page: on the phone against the backend stand-in, and its rules for the
    /// timeline, the teams comparison and the lineups on the page model.
    /// </summary>
    public class DetailTests
    {
        /// <summary>
        /// Screen texts of two games in the list; tapping one opens its detail.
        /// </summary>
        const string Stonegate = "STONEGATE ROVERS  1-0  IRONMOOR CITY";
        const string KestrelBay = "KESTREL BAY FC  0-0  HARBORVIEW FC";

        /// <summary>
        /// Screen lines are joined with the platform newline, so expectations that span lines use
        /// it.
        /// </summary>
        static readonly string NL = Environment.NewLine;

        [Fact]
        public async Task The_detail_shows_the_backend_data_of_its_game_and_no_push_buttons_to_a_normal_user()
        {
            using var backend = new Backend();
            var email = await Accounts.Confirmed(backend);
            // Subscriber gives a phone with the store subscription bought, the state these tests
            // log in with.
            using var phone = Accounts.Subscriber();
            Accounts.LogIn(phone, email);

            var screen = phone.Do("tap " + Stonegate);
            // The kick-off is parsed from its dd.MM.yyyy HH:mm h form and must lie between 32 and
            // 29 minutes before now.
            var kickOff = DateTime.ParseExact(Regex.Match(screen, @"\d\d\.\d\d\.\d{4} \d\d:\d\dh").Value, "dd.MM.yyyy HH:mm'h'", CultureInfo.InvariantCulture);
            Assert.InRange(kickOff, DateTime.Now.AddMinutes(-32), DateTime.Now.AddMinutes(-29));
            Assert.Contains("Stonegate Park" + NL + "Coastal League One, Round 21", screen);
            Assert.Contains(Stonegate, screen);
            Assert.Contains("w d w w l" + NL + "  l l d w d", screen);
            // Each text is searched as a whole indented line; every position must exist and they
            // must rise, so the newest event is listed first.
            var newestFirst = new[] { "Corner for Stonegate Rovers", "Yellow card: Bruno Teske (Ironmoor City)", "Goal for Stonegate Rovers: Kasimir Dole (1-0)", "Corner for Ironmoor City", "Kick-off" }
                .Select(text => screen.IndexOf(NL + "  " + text + NL)).ToList();
            Assert.DoesNotContain(-1, newestFirst);
            Assert.Equal(newestFirst.OrderBy(i => i), newestFirst);
            Assert.Contains("- 57%  Ball possession  43%", screen);
            Assert.Contains("- 3  Corners  2", screen);
            // Starting players are paired by row: home shirt and name on one line, away name and
            // shirt on the next.
            Assert.Contains("- 11 Luca Brandt" + NL + "  Rasmus Ekdal 11", screen);
            Assert.Contains("- 19 Samir Oden" + NL + "  Vito Renzo 20", screen);
            Assert.DoesNotContain("There is no lineup", screen);
            // A user who is not admin gets no manual push buttons.
            Assert.DoesNotContain("<Push home>", screen);

            phone.Do("back");
            // This game has no lineup, so its detail shows the text for that instead.
            screen = phone.Do("tap " + KestrelBay);
            Assert.Contains("Kestrel Bay Arena", screen);
            Assert.Contains("There is no lineup for this match yet.", screen);
        }

        [Fact]
        public async Task A_favourite_set_on_the_detail_of_a_notified_game_stays_after_a_restart()
        {
            using var backend = new Backend();
            var email = await Accounts.Confirmed(backend);
            string data;
            using (var phone = Accounts.Subscriber())
            {
                Accounts.LogIn(phone, email);
                // Opened from a notification, whose game is known only by its id.
                phone.Do("open matchId=7101");
                // Tapping the unselected icon selects it.
                Assert.Contains("<FavoritSelected.png>", phone.Do("tap FavoriteDark.png"));
                data = phone.DataFolder;
            }

            // The same data folder again, so this is a restart.
            using var again = Accounts.Subscriber(data);
            // Still logged in: the purchase page of a user without premium, then the infobox.
            Assert.Contains("== PurchasePage", again.Screen());
            again.Do("back");
            again.Do("tap OK");
            // The favourite set before the restart shows on this game's detail, and tapping it
            // clears it again.
            Assert.Contains("<FavoritSelected.png>", again.Do("tap " + KestrelBay));
            Assert.Contains("<FavoriteDark.png>", again.Do("tap FavoritSelected.png"));
        }

        [Fact]
        public async Task An_admin_sends_a_manual_push_after_confirming_it_and_sees_the_backend_answer()
        {
            var email = Accounts.NewEmail();
            // The backend treats this address as admin; the account is made afterwards.
            using var backend = new Backend("--AdminEmails", email);
            await Accounts.Confirmed(backend, email);
            using var phone = Accounts.Subscriber();
            Accounts.LogIn(phone, email);
            phone.Do("tap " + Stonegate);

            // Each push button asks for confirmation first.
            Assert.Contains("-- dialog: Manueller Push Versenden? --", phone.Do("tap Push home"));
            // Cancelled, so no home push goes out, as the final log check shows.
            phone.Do("tap Abbrechen");
            var screen = phone.Do("tap Push away");
            Assert.Contains("<Abbrechen> <Senden>", screen);
            Assert.Contains("Push sent for Stonegate Rovers - Ironmoor City (away)", phone.Do("tap Senden"));
            // The away push is logged as type 2, and no type 1 push was sent.
            Assert.True(backend.Logged("PUSH match=7102 type=2"));
            Assert.False(backend.Logged("PUSH match=7102 type=1"));
        }

        /// <summary>A backend that answers every call with the one game detail, or with nothing.</summary>
        public class OneGame : DispatchProxy
        {
            /// <summary>
            /// What every call returns; left null, every call answers null.
            /// </summary>
            public GameDetailItem Detail;

            /// <summary>
            /// Builds Task.FromResult&lt;T&gt; with T taken from the method's Task&lt;T&gt; return
            /// type and passes Detail, so each called method must return Task&lt;T&gt; with a T
            /// that can hold a GameDetailItem.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args)
                => typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(method.ReturnType.GetGenericArguments()).Invoke(null, new object[] { Detail });
        }

        /// <summary>
        /// Exposes the protected LoadGamesList so tests can await the load; the page model gets
        /// fresh services and the given REST proxy.
        /// </summary>
        sealed class Detail : GameDetailPageModel
        {
            public Detail(IRESTService rest)
                : base(new RealmDatabaseService(), rest, UserDialogs.Instance, new FavoritService(new RealmDatabaseService()), null, new LastGoalStatsService(), new MinuteStatsService())
            {
            }

            public Task Load() => LoadGamesList();
        }

        /// <summary>The page model once it has loaded the game, in the theme given.</summary>
        static GameDetailPageModel Loaded(GameDetailItem game, string theme = "Dark")
        {
            FormsPlatform.Ensure();
            // The theme is static and decides the icon names, so each load sets it.
            AppService.SelectedThemeString = theme;
            // Fixed values for fields the test games leave empty.
            game.Id = "9";
            game.Time_Status = "1";
            game.Notification = new NotificationModel();
            var rest = DispatchProxy.Create<IRESTService, OneGame>();
            ((OneGame)(object)rest).Detail = game;
            var detail = new Detail(rest);
            // Blocks until the load is done, so the rows are filled on return.
            detail.Load().Wait();
            return detail;
        }

        [Theory]
        [InlineData("Dark", "TimeLineGoal.png", "TimeLineCorner.png")]
        [InlineData("Light", "DeltaBallLight.png", "CornerIconLight.png")]
        public void The_timeline_lists_the_newest_event_first_with_the_icon_of_its_kind(string theme, string goal, string corner)
        {
            // Each event's Time is its index, 0 to 10, so newest first reads 10 down to 0.
            var events = new[] { "START", "GOAL", "CORNER", "SUBSTITUTION", "HALFTIME", "START2HALF", "YELLOW", "YELLOWRED", "RED", "END", "PENALTY" };
            var game = new GameDetailItem { Timeline = events.Select((e, i) => new Timeline { Time = i.ToString(), Event = e, Message = e.ToLower() + " &amp; more" }).ToList() };

            var timeline = Loaded(game, theme).StatItems_TimeLine;

            Assert.Equal(new[] { "10", "9", "8", "7", "6", "5", "4", "3", "2", "1", "0" }, timeline.Select(t => t.Time));
            // The escaped &amp; in the message comes out decoded.
            Assert.Equal("penalty & more", timeline[0].Message);
            // Traced from newest: PENALTY gets no icon and NotSet; END the circle and EndGame;
            // HALFTIME and START2HALF both HalfTime with the circle; CORNER and GOAL take the
            // icons of the theme; START the circle and StartGame.
            Assert.Equal(new[] { "", "TimeLineCircle.png", "TimeLineRedCard.png", "TimeLineYellowRedCard.png", "TimeLineYellowCard.png", "TimeLineCircle.png", "TimeLineCircle.png", "TimeLineSubstitute.png", corner, goal, "TimeLineCircle.png" },
                timeline.Select(t => t.EventIconSource));
            Assert.Equal(new[] { App.StatTimeLineType.NotSet, App.StatTimeLineType.EndGame, App.StatTimeLineType.RedCard, App.StatTimeLineType.YellowRedCard, App.StatTimeLineType.YellowCard,
                    App.StatTimeLineType.HalfTime, App.StatTimeLineType.HalfTime, App.StatTimeLineType.Substitution, App.StatTimeLineType.Corner, App.StatTimeLineType.Goal, App.StatTimeLineType.StartGame },
                timeline.Select(t => t.EventType));
        }

        [Fact]
        public void The_comparison_bar_shows_the_leading_share_and_possession_as_its_percentage()
        {
            // Static screen width from which the bar lengths are derived.
            App.ScreenWidth = 432;
            var game = new GameDetailItem
            {
                Stats = new Dictionary<string, List<long>>
                {
                    ["on_target"] = new List<long> { 6, 2 },
                    ["possession_rt"] = new List<long> { 57, 43 },
                    ["corners"] = new List<long> { 1, 3 },
                    ["redcards"] = new List<long> { 0, 2 },
                    ["yellowcards"] = new List<long> { 0, 0 },
                },
            };

            // Traced: on target 6 to 2 gives home a share of 75, so 294; possession uses 57
            // itself, 4 * 57 - 6 = 222; corners 1 to 3 give away 75, so 294; red cards 0 to 2 give
            // away the whole bar, 400 rather than 394; yellow cards 0 to 0 become Empty, with a
            // full bar on the home side.
            var rows = Loaded(game).StatItems_TeamsComparison;

            // The usable width is 400: a share of 75 gives a bar of 4 * 75 - 6.
            Assert.Equal(new[]
                {
                    ("6", "2", 294d, true, false, App.StatTeamsComparisonType.Percent),
                    ("57%", "43%", 222d, true, false, App.StatTeamsComparisonType.Percent),
                    ("1", "3", 294d, false, true, App.StatTeamsComparisonType.Percent),
                    ("0", "2", 400d, false, true, App.StatTeamsComparisonType.Percent),
                    ("0", "0", 400d, true, false, App.StatTeamsComparisonType.Empty),
                },
                rows.Select(r => (r.HomeValue, r.AwayValue, r.PercentageValueHome, r.BarShowHome, r.BarShowAway, r.StatType)));
        }

        [Fact]
        public void A_detail_that_the_backend_does_not_answer_hides_the_loading_dialog()
        {
            FormsPlatform.Ensure();
            // A loading dialog is open before the load starts.
            UserDialogs.Instance.ShowLoading("Loading...");

            // A OneGame without a game answers every call with null.
            new Detail(DispatchProxy.Create<IRESTService, OneGame>()).Load().Wait();

            // The title is cleared, so the loading dialog was hidden even though no data came.
            Assert.Null(((UserDialogsImpl)UserDialogs.Instance).LoadingTitle);
        }

        /// <summary>
        /// Count players named side plus number, each wearing its own number, e.g. H1 with shirt 1.
        /// </summary>
        static List<Startinglineup> Players(string side, int count)
            => Enumerable.Range(1, count).Select(n => new Startinglineup { Player = new TeamModel { Name = side + n }, Shirtnumber = n }).ToList();

        [Fact]
        public void Lineups_of_unequal_length_pair_the_players_by_row_and_an_empty_one_shows_the_no_lineup_text()
        {
            var game = new GameDetailItem
            {
                Lineup = new Lineup
                {
                    Home = new LineupAway { Startinglineup = Players("H", 11), Substitutes = Players("h", 2) },
                    Away = new LineupAway { Startinglineup = Players("A", 12), Substitutes = Players("a", 3) },
                },
            };

            var detail = Loaded(game);

            Assert.True(detail.HasLineup);
            Assert.False(detail.NoLineup);
            // Twelve rows, the longer side's count; the missing twelfth home player leaves empty
            // strings.
            Assert.Equal(12, detail.StatItems_StartLineup.Count);
            var first = detail.StatItems_StartLineup[0];
            Assert.Equal(("1", "H1", "A1", "1"), (first.HomePlayerShirtnumber, first.HomePlayerName, first.AwayPlayerName, first.AwayPlayerShirtnumber));
            var last = detail.StatItems_StartLineup[11];
            Assert.Equal(("", "", "A12", "12"), (last.HomePlayerShirtnumber, last.HomePlayerName, last.AwayPlayerName, last.AwayPlayerShirtnumber));
            // Substitutes pair the same way: 2 home against 3 away give 3 rows.
            Assert.Equal(new[] { "h1", "h2", "" }, detail.StatItems_SubstitutionLineup.Select(r => r.HomePlayerName));
            Assert.Equal(new[] { "a1", "a2", "a3" }, detail.StatItems_SubstitutionLineup.Select(r => r.AwayPlayerName));

            // Lineup lists that are present but empty count as no lineup.
            var empty = Loaded(new GameDetailItem { Lineup = new Lineup { Home = new LineupAway { Startinglineup = new(), Substitutes = new() }, Away = new LineupAway { Startinglineup = new(), Substitutes = new() } } });
            Assert.False(empty.HasLineup);
            Assert.True(empty.NoLineup);
        }
    }
}
