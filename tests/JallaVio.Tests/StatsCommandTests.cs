/*
 * Builds a BasePageModel on a LastGoalStatsService and a MinuteStatsService, with its other
 * dependencies null, and runs its cell commands with a game. Afterwards it asks each service
 * whether that game's panel is open. xUnit creates a new instance for each test, so both services
 * start empty.
 */
using JallaVio.Model.REST;
using JallaVio.Services;
using Xunit;

namespace JallaVio.Tests
{
    /// <summary>
    /// The last-goal and minute panels of a game card, switched by the cell commands of the page
    /// models.
    /// </summary>
    public class StatsCommandTests
    {
        readonly LastGoalStatsService lastGoal = new LastGoalStatsService();
        readonly MinuteStatsService minutes = new MinuteStatsService();
        readonly BasePageModel pageModel;

        public StatsCommandTests()
        {
            pageModel = new BasePageModel(null, null, null, lastGoal, minutes);
        }

        [Fact]
        public void Last_goal_panel_toggles_and_closes_the_minute_panel()
        {
            var game = new GameItem { Id = "7" };
            // Opening the last-goal panel closes the game's minute panel, and running the same
            // command again closes the last-goal panel.
            pageModel.MinuteStatsCommand.Execute(game);
            Assert.True(minutes.check("7"));

            pageModel.DeltaStatsCommand.Execute(game);
            Assert.True(lastGoal.check("7"));
            Assert.False(minutes.check("7"));

            pageModel.DeltaStatsCommand.Execute(game);
            Assert.False(lastGoal.check("7"));
        }

        [Fact]
        public void Minute_panel_opens_on_ten_minutes_switches_minutes_and_closes()
        {
            var game = new GameItem { Id = "8" };
            // The last-goal panel is opened first, so the test can see the minute panel close it.
            pageModel.DeltaStatsCommand.Execute(game);

            pageModel.MinuteStatsCommand.Execute(game);
            // The minute panel opens on ten minutes.
            Assert.Equal("10", minutes.checkMin("8"));
            Assert.False(lastGoal.check("8"));

            // With IsChangeMin set, the command switches the panel to MinStatsActiveMin ("20")
            // instead of closing it. Without the flag, the same command closes the panel.
            game.IsChangeMin = true;
            game.MinStatsActiveMin = "20";
            pageModel.MinuteStatsCommand.Execute(game);
            Assert.Equal("20", minutes.checkMin("8"));

            game.IsChangeMin = false;
            pageModel.MinuteStatsCommand.Execute(game);
            Assert.False(minutes.check("8"));
        }
    }
}
