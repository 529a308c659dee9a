/*
 * Defines one game's detail data together with the view state that sits beside it. GameDetailItem
 * nests league, teams, timer, extra info, events, timeline, lineup, notification and calculation
 * objects. It also adds UI flags plus StatsObj and StandingDeatilViewObj holders that start
 * filled, so bindings never read null from them. Lineup, LineupAway and Startinglineup nest so
 * that each team has starters and substitutes, each a player with a shirt number and a position.
 */
using System;
using System.Collections.Generic;
using JallaVio.Services;

namespace JallaVio.Model.REST
{
    public class GameDetailItem
    {
        /// <summary>
        /// League, both teams and, in Extra, the referee all share the TeamModel type.
        /// </summary>
        public TeamModel League { get; set; }
        public TeamModel Home { get; set; }
        public TeamModel Away { get; set; }
        public TimerModel Timer { get; set; }
        public Extra Extra { get; set; }
        public List<Event> Events { get; set; }
        public List<Timeline> Timeline { get; set; }
        public Lineup Lineup { get; set; }
        public NotificationModel Notification { get; set; }
        public CalculationModel Calculation { get; set; }
        public CalculationViewModel CalculationView { get; set; }
        /// <summary>
        /// CalculationView and CalculationAppView share one type, so each carries only two totals.
        /// </summary>
        public CalculationViewModel CalculationAppView { get; set; }
        public long HasLineup { get; set; }
        public String Id { get; set; }
        public long GameDetailItemId { get; set; }
        public long V { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public long SportId { get; set; }
        public String Ss { get; set; }
        public long Time { get; set; }
        public long TimeStatus { get; set; }
        /// <summary>
        /// TimeStatus and Time_Status exist side by side, one as a long and one as a string;
        /// nothing here keeps them in step.
        /// </summary>
        public string Time_Status { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }
        public Guid Uuid { get; set; }
        public long Bet365Id { get; set; }
        public Scores Scores { get; set; }
        public long ConfirmedAt { get; set; }
        public long InplayCreatedAt { get; set; }
        public long InplayUpdatedAt { get; set; }
        public bool Halftime { get; set; }
        /// <summary>
        /// Stats, StatsDelta, Stats10, Stats15 and Stats20 all map a key to a list of long values
        /// and stay null until assigned.
        /// </summary>
        public Dictionary<string, List<long>> Stats { get; set; }
        public bool IsFavoriteActive { get; set; }
        public string FavorietImageSource { get; set; }
        public Dictionary<string, List<long>> StatsDelta { get; set; }
        public Dictionary<string, List<long>> Stats10 { get; set; }
        public Dictionary<string, List<long>> Stats15 { get; set; }
        public Dictionary<string, List<long>> Stats20 { get; set; }
        public bool DeltaStatsActive { get; set; }
        /// <summary>
        /// These holders start as empty objects, so a binding can read their fields before any data
        /// arrives.
        /// </summary>
        public StatsObj ViewStats { get; set; } = new StatsObj();
        public StatsObj ViewDeltaStats { get; set; } = new StatsObj();
        public StatsObj ViewMinStats { get; set; } = new StatsObj();
        public bool ShowChartsHeadlines { get; set; } = true;
        public bool ShowMinStatsDetail { get; set; }
        public bool HasStatsDelta { get; set; }
        public string GameMinute { get; set; }
        public string GoalMinute { get; set; }
        public string GoalMinuteText { get; set; }
        public string MinStatsActiveMin { get; set; } = "";
        public bool IsChangeMin { get; set; }
        public long StandingPointsHome { get; set; }
        public long StandingPointsAway { get; set; }
        public StandingArrayModel Standing { get; set; }
        /// <summary>
        /// Each side gets its own standing view object, created up front.
        /// </summary>
        public StandingDeatilViewObj ViewStandingHome { get; set; } = new StandingDeatilViewObj();
        public StandingDeatilViewObj ViewStandingAway { get; set; } = new StandingDeatilViewObj();
        public bool SwitchIconVisible { get; set; }
        public bool SwitchIconActiveVisible { get; set; } = false;
    }

    /// <summary>
    /// Five numbered slots each have a visibility flag, a color, a text color and a text. Colors
    /// start as "#000000", texts start empty and the ShowMatch flags start false, so an unfilled
    /// slot is hidden.
    /// </summary>
    public class StandingDeatilViewObj
    {
        public bool ShowMatch1 { get; set; }
        public bool ShowMatch2 { get; set; }
        public bool ShowMatch3 { get; set; }
        public bool ShowMatch4 { get; set; }
        public bool ShowMatch5 { get; set; }
        public string Match1Color { get; set; } = "#000000";
        public string Match2Color { get; set; } = "#000000";
        public string Match3Color { get; set; } = "#000000";
        public string Match4Color { get; set; } = "#000000";
        public string Match5Color { get; set; } = "#000000";
        public string Match1TextColor { get; set; } = "#000000";
        public string Match2TextColor { get; set; } = "#000000";
        public string Match3TextColor { get; set; } = "#000000";
        public string Match4TextColor { get; set; } = "#000000";
        public string Match5TextColor { get; set; } = "#000000";

        public string Match1Text { get; set; } = "";
        public string Match2Text { get; set; } = "";
        public string Match3Text { get; set; } = "";
        public string Match4Text { get; set; } = "";
        public string Match5Text { get; set; } = "";
    }

    /// <summary>
    /// One event, given as an id and free text.
    /// </summary>
    public class Event
    {
        public long Id { get; set; }
        public string Text { get; set; }
    }

    public class Extra
    {
        public string Pitch { get; set; }
        public string Weather { get; set; }
        /// <summary>
        /// Stadium data and referee are nested objects that stay null unless assigned.
        /// </summary>
        public StadiumData Stadium_Data { get; set; }
        public TeamModel Referee { get; set; }
        public long Round { get; set; }
        public long AwayPos { get; set; }
        public long HomePos { get; set; }
        public long Length { get; set; }

    }

    public class StadiumData
    {
        public string Name { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public long Capacity { get; set; }
        /// <summary>
        /// Coordinates are a single string, left unparsed here.
        /// </summary>
        public string Googlecoords { get; set; }
        public long Id { get; set; }
    }

    /// <summary>
    /// Home and Away both use LineupAway, so each side has the same starter and substitute lists.
    /// </summary>
    public class Lineup
    {
        public LineupAway Home { get; set; }
        public LineupAway Away { get; set; }
    }

    public class LineupAway
    {
        public List<Startinglineup> Startinglineup { get; set; }
        public List<Startinglineup> Substitutes { get; set; }
    }

    public class Startinglineup
    {
        public TeamModel Player { get; set; }
        public long Shirtnumber { get; set; }
        public string Pos { get; set; }
    }

    /// <summary>
    /// GameDetailItem.Scores uses The2 rather than this type.
    /// </summary>
    public class Score
    {
        public long Away { get; set; }
        public long Home { get; set; }
    }

    public class Timeline
    {
        /// <summary>
        /// Time, Event and Message are all strings, so minute values are not parsed here.
        /// </summary>
        public string Time { get; set; }
        public string Event { get; set; }
        public string Message { get; set; }
    }
}
