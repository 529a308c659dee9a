// Stand-in for the app's backend (not the real service): seed games and the match clock that turns them into live data.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Server;

// ---- seed file shape ----

public class Team
{
    public string Name { get; set; } = "";
    [JsonPropertyName("image_id")] public string ImageId { get; set; } = "";
}

public class SeedEvent
{
    public int Min { get; set; }
    public string Type { get; set; } = "";
    public string Side { get; set; } = "";
    public string Player { get; set; } = "";
}

/// <summary>A tip sent at Minute: Side "home"/"away" will score again, "both" = another goal by anyone.</summary>
public class SeedTip
{
    public string Side { get; set; } = "";
    public int Minute { get; set; }
}

public class SeedVenue
{
    public string Name { get; set; } = "";
    public string City { get; set; } = "";
    public string Country { get; set; } = "";
    public long Capacity { get; set; }
}

/// <summary>Players as "shirt|pos|name".</summary>
public class SeedSide
{
    public List<string> Start { get; set; } = new();
    public List<string> Subs { get; set; } = new();
}

public class SeedLineup
{
    public SeedSide Home { get; set; } = new();
    public SeedSide Away { get; set; } = new();
}

public class SeedGame
{
    public string Id { get; set; } = "";
    public double KickoffOffsetMinutes { get; set; }
    public bool Multicheck { get; set; }
    public Team League { get; set; } = new();
    public Team Home { get; set; } = new();
    public Team Away { get; set; } = new();
    /// <summary>Tip percentages [home, away] shown while no tip has been sent.</summary>
    public long[] Percent { get; set; } = [0, 0];
    public SeedTip? Tip { get; set; }
    /// <summary>Last five results per side as a string of w/d/l.</summary>
    public Dictionary<string, string> Form { get; set; } = new();
    public SeedVenue Venue { get; set; } = new();
    public string Referee { get; set; } = "";
    public long Round { get; set; }
    /// <summary>Full-time values [home, away]; counters grow with the minute.</summary>
    public Dictionary<string, long[]> Stats { get; set; } = new();
    public List<SeedEvent> Events { get; set; } = new();
    public SeedLineup? Lineup { get; set; }
}

public class Seed
{
    public List<SeedGame> Games { get; set; } = new();
}

// ---- response shapes ----

public record NameOut(string Name);
public record TimerOut(int Tm);
public record StatusOut(string Status);
public record StandingOut(List<StatusOut> Home, List<StatusOut> Away);
public record PercentOut(long TotalPercentHome, long TotalPercentAway);
public record TimelineOut(string Time, string Event, string Message);
public record PlayerOut(NameOut Player, long Shirtnumber, string Pos);
public record LineupSideOut(List<PlayerOut> Startinglineup, List<PlayerOut> Substitutes);
public record LineupOut(LineupSideOut Home, LineupSideOut Away);
public record StadiumOut(string Name, string City, string Country, long Capacity);
public record ExtraOut([property: JsonPropertyName("stadium_data")] StadiumOut StadiumData, NameOut Referee, long Round);

public class NotificationOut
{
    public bool NotificationIsSend { get; set; }
    public long ScoreHome { get; set; }
    public long ScoreAway { get; set; }
    public long TotalPercentHome { get; set; }
    public long TotalPercentAway { get; set; }
    public bool IsSuccessful { get; set; }
    public bool IsNotSuccessful { get; set; }
    public bool NotificationForBothTeams { get; set; }
    public string? NotificationIsSendMinute { get; set; }
    public string? NotificationIsScoredMinute { get; set; }
    public string? SecondScoreHome { get; set; }
    public string? SecondScoreAway { get; set; }
}

public class GameOut
{
    public string Id { get; set; } = "";
    public long SportId { get; set; } = 1;
    public long Time { get; set; }
    public long TimeStatus { get; set; }
    [JsonPropertyName("time_status")] public string Time_Status { get; set; } = "0";
    public Team League { get; set; } = new();
    public Team Home { get; set; } = new();
    public Team Away { get; set; } = new();
    public string Ss { get; set; } = "0-0";
    public TimerOut Timer { get; set; } = new(0);
    public bool Halftime { get; set; }
    public string GameMinute { get; set; } = "0";
    public string GoalMinute { get; set; } = "";
    public NotificationOut Notification { get; set; } = new();
    public PercentOut CalculationView { get; set; } = new(0, 0);
    public PercentOut CalculationAppView { get; set; } = new(0, 0);
    public Dictionary<string, long[]>? Stats { get; set; }
    public Dictionary<string, long[]>? StatsDelta { get; set; }
    public bool HasStatsDelta { get; set; }
    public Dictionary<string, long[]>? Stats10 { get; set; }
    public Dictionary<string, long[]>? Stats15 { get; set; }
    public Dictionary<string, long[]>? Stats20 { get; set; }
    public StandingOut Standing { get; set; } = new([], []);
    public string? MatchFinishedDate { get; set; }
}

public class DetailOut : GameOut
{
    public ExtraOut? Extra { get; set; }
    public List<TimelineOut> Timeline { get; set; } = new();
    public LineupOut? Lineup { get; set; }
    public long HasLineup { get; set; }
    public string Uuid { get; set; } = "";
    public long StandingPointsHome { get; set; }
    public long StandingPointsAway { get; set; }
}

public class UpcomingOut
{
    public string Id { get; set; } = "";
    public long Time { get; set; }
    [JsonPropertyName("time_status")] public string Time_Status { get; set; } = "0";
    public Team League { get; set; } = new();
    public Team Home { get; set; } = new();
    public Team Away { get; set; } = new();
    public StandingOut Standing { get; set; } = new([], []);
    public long StandingPoints { get; set; }
}

/// <summary>Where a game stands at one instant: status 0 not started, 1 running, 3 finished.</summary>
public record Clock(int Status, int Minute, bool Halftime, DateTimeOffset Kickoff);

public sealed class Games
{
    const int Half = 45, Break = 15, Length = 2 * Half + Break; // real minutes
    readonly List<SeedGame> games;
    readonly DateTimeOffset start;

    public Games(string seedFile, DateTimeOffset start)
    {
        var opts = new JsonSerializerOptions(JsonSerializerDefaults.Web);
        games = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedFile), opts)?.Games ?? new();
        this.start = start;
    }

    public int Count => games.Count;
    public SeedGame? Find(string id) => games.FirstOrDefault(g => g.Id == id);

    public Clock ClockOf(SeedGame g, DateTimeOffset now)
    {
        var ko = start.AddMinutes(g.KickoffOffsetMinutes);
        var e = (now - ko).TotalMinutes;
        if (e < 0) return new(0, 0, false, ko);
        if (e < Half) return new(1, (int)e + 1, false, ko);
        if (e < Half + Break) return new(1, Half, true, ko);
        if (e < Length) return new(1, Half + 1 + (int)(e - Half - Break), false, ko);
        return new(3, 90, false, ko);
    }

    // ---- lists ----

    public List<GameOut> Live(DateTimeOffset now, bool multicheckOnly = false) =>
        games.Where(g => (!multicheckOnly || g.Multicheck) && ClockOf(g, now).Status == 1)
            .OrderBy(g => g.KickoffOffsetMinutes).Select(g => Item(g, now)).ToList();

    public List<GameOut> History(DateTimeOffset now) =>
        games.Where(g => ClockOf(g, now).Status == 3).OrderByDescending(g => g.KickoffOffsetMinutes)
            .Select(g => Item(g, now)).Where(x => x.Notification.NotificationIsSend).ToList();

    public List<GameOut> Favorites(IEnumerable<string> ids, DateTimeOffset now) =>
        ids.Distinct().Select(Find).Where(g => g != null && ClockOf(g, now).Status > 0)
            .Select(g => Item(g!, now)).ToList();

    /// <summary>Not started games whose kick-off falls on the server's local today or tomorrow.</summary>
    public (List<UpcomingOut> today, List<UpcomingOut> tomorrow) Upcoming(DateTimeOffset now)
    {
        var today = now.ToLocalTime().Date;
        var soon = games.Select(g => (g, c: ClockOf(g, now))).Where(x => x.c.Status == 0)
            .OrderBy(x => x.c.Kickoff).ToList();
        List<UpcomingOut> On(DateTime day) =>
            soon.Where(x => x.c.Kickoff.ToLocalTime().Date == day).Select(x => UpcomingItem(x.g, x.c)).ToList();
        return (On(today), On(today.AddDays(1)));
    }

    static UpcomingOut UpcomingItem(SeedGame g, Clock c) => new()
    {
        Id = g.Id, Time = c.Kickoff.ToUnixTimeSeconds(), League = g.League, Home = g.Home, Away = g.Away,
        Standing = Standing(g), StandingPoints = FormPoints(g, "home") + FormPoints(g, "away"),
    };

    // ---- one game ----

    public GameOut Item(SeedGame g, DateTimeOffset now) => Fill(new GameOut(), g, ClockOf(g, now));

    public DetailOut Detail(SeedGame g, DateTimeOffset now)
    {
        var c = ClockOf(g, now);
        var d = Fill(new DetailOut(), g, c);
        d.Extra = new ExtraOut(new StadiumOut(g.Venue.Name, g.Venue.City, g.Venue.Country, g.Venue.Capacity),
            new NameOut(g.Referee), g.Round);
        d.Timeline = Timeline(g, c);
        // A game without a known lineup gets empty lists, which the app shows as "no lineup".
        var lineup = g.Lineup ?? new SeedLineup();
        d.Lineup = new LineupOut(Side(lineup.Home), Side(lineup.Away));
        d.HasLineup = g.Lineup == null ? 0 : 1;
        d.Uuid = new Guid(MD5.HashData(Encoding.UTF8.GetBytes("game:" + g.Id))).ToString();
        d.StandingPointsHome = FormPoints(g, "home");
        d.StandingPointsAway = FormPoints(g, "away");
        return d;
    }

    T Fill<T>(T o, SeedGame g, Clock c) where T : GameOut
    {
        int m = c.Minute;
        var (h, a) = Score(g, m);
        var goals = Goals(g, m).ToList();
        o.Id = g.Id;
        o.Time = c.Kickoff.ToUnixTimeSeconds();
        o.TimeStatus = c.Status;
        o.Time_Status = c.Status.ToString();
        o.League = g.League; o.Home = g.Home; o.Away = g.Away;
        o.Ss = $"{h}-{a}";
        o.Timer = new TimerOut(m);
        o.Halftime = c.Halftime;
        o.GameMinute = m.ToString();
        o.GoalMinute = goals.Count > 0 ? goals[^1].Min.ToString() : "";
        (o.Notification, o.CalculationAppView) = Tip(g, c);
        o.CalculationView = o.CalculationAppView;
        o.Standing = Standing(g);
        if (c.Status > 0)
        {
            o.Stats = Window(g, 0, m);
            o.Stats10 = Window(g, Math.Max(0, m - 10), m);
            o.Stats15 = Window(g, Math.Max(0, m - 15), m);
            o.Stats20 = Window(g, Math.Max(0, m - 20), m);
            o.HasStatsDelta = goals.Count > 0;
            o.StatsDelta = goals.Count > 0 ? Window(g, goals[^1].Min, m) : null;
        }
        else o.Stats = Window(g, 0, 0);
        if (c.Status == 3) o.MatchFinishedDate = c.Kickoff.AddMinutes(Length).UtcDateTime.ToString("o");
        return o;
    }

    static IEnumerable<SeedEvent> Goals(SeedGame g, int upTo) =>
        g.Events.Where(e => e.Type.Equals("GOAL", StringComparison.OrdinalIgnoreCase) && e.Min <= upTo).OrderBy(e => e.Min);

    static (long home, long away) Score(SeedGame g, int upTo)
    {
        var goals = Goals(g, upTo).ToList();
        return (goals.Count(e => e.Side == "home"), goals.Count(e => e.Side == "away"));
    }

    /// <summary>The tip and its outcome at this instant, from the seed tip and the goals so far.</summary>
    static (NotificationOut, PercentOut) Tip(SeedGame g, Clock c)
    {
        var n = new NotificationOut();
        var pct = new PercentOut(g.Percent.ElementAtOrDefault(0), g.Percent.ElementAtOrDefault(1));
        var t = g.Tip;
        if (t == null || c.Status == 0 || c.Minute < t.Minute) return (n, pct);
        bool both = t.Side == "both";
        n.NotificationIsSend = true;
        n.NotificationForBothTeams = both;
        n.NotificationIsSendMinute = t.Minute.ToString();
        (n.ScoreHome, n.ScoreAway) = Score(g, t.Minute);
        n.TotalPercentHome = both || t.Side == "home" ? 100 : 0;
        n.TotalPercentAway = both || t.Side == "away" ? 100 : 0;
        var hit = Goals(g, c.Minute).FirstOrDefault(e => e.Min > t.Minute && (both || e.Side == t.Side));
        if (hit != null)
        {
            var (sh, sa) = Score(g, hit.Min);
            n.IsSuccessful = true;
            n.NotificationIsScoredMinute = hit.Min.ToString();
            n.SecondScoreHome = sh.ToString();
            n.SecondScoreAway = sa.ToString();
        }
        else if (c.Status == 3) n.IsNotSuccessful = true;
        return (n, new PercentOut(n.TotalPercentHome, n.TotalPercentAway));
    }

    /// <summary>Stats between two match minutes: counters grow linearly to the seed's full-time value,
    /// cards and shots on target follow the timeline, possession is the seed value.</summary>
    static Dictionary<string, long[]> Window(SeedGame g, int from, int to)
    {
        var a = Cumulative(g, from);
        var b = Cumulative(g, to);
        var r = new Dictionary<string, long[]>();
        foreach (var key in b.Keys)
            r[key] = key == "possession_rt" ? b[key] : [Math.Max(0, b[key][0] - a[key][0]), Math.Max(0, b[key][1] - a[key][1])];
        return r;
    }

    static Dictionary<string, long[]> Cumulative(SeedGame g, int m)
    {
        long[] Full(string k) => g.Stats.TryGetValue(k, out var v) && v.Length >= 2 ? v : [0, 0];
        long Scaled(string k, int i) => (long)Math.Round(Full(k)[i] * Math.Clamp(m, 0, 90) / 90.0);
        long Count(int i, params string[] types) => g.Events.Count(e => e.Min <= m && types.Contains(e.Type.ToUpperInvariant())
            && e.Side == (i == 0 ? "home" : "away"));
        var r = new Dictionary<string, long[]>
        {
            ["dangerous_attacks"] = [Scaled("dangerous_attacks", 0), Scaled("dangerous_attacks", 1)],
            ["possession_rt"] = m > 0 ? Full("possession_rt") : [0, 0],
            ["attacks"] = [Scaled("attacks", 0), Scaled("attacks", 1)],
        };
        r["on_target"] = [Math.Max(Scaled("on_target", 0), Count(0, "GOAL")), Math.Max(Scaled("on_target", 1), Count(1, "GOAL"))];
        r["off_target"] = [Scaled("off_target", 0), Scaled("off_target", 1)];
        r["corners"] = [Math.Max(Scaled("corners", 0), Count(0, "CORNER")), Math.Max(Scaled("corners", 1), Count(1, "CORNER"))];
        r["yellowcards"] = [Count(0, "YELLOW"), Count(1, "YELLOW")];
        r["redcards"] = [Count(0, "RED", "YELLOWRED"), Count(1, "RED", "YELLOWRED")];
        return r;
    }

    static List<TimelineOut> Timeline(SeedGame g, Clock c)
    {
        var list = new List<(int min, int rank, TimelineOut item)>();
        if (c.Status == 0) return new();
        int m = c.Minute;
        string TeamOf(SeedEvent e) => e.Side == "away" ? g.Away.Name : g.Home.Name;
        string At(int min) { var (h, a) = Score(g, min); return $"{h}-{a}"; }
        list.Add((0, 0, new("0", "START", "Kick-off")));
        foreach (var e in g.Events.Where(e => e.Min <= m))
        {
            var type = e.Type.ToUpperInvariant();
            var msg = type switch
            {
                "GOAL" => $"Goal for {TeamOf(e)}: {e.Player} ({At(e.Min)})",
                "YELLOW" => $"Yellow card: {e.Player} ({TeamOf(e)})",
                "RED" => $"Red card: {e.Player} ({TeamOf(e)})",
                "YELLOWRED" => $"Yellow-red card: {e.Player} ({TeamOf(e)})",
                "CORNER" => $"Corner for {TeamOf(e)}",
                "SUBSTITUTION" => $"Substitution {TeamOf(e)}: {e.Player}",
                _ => e.Player,
            };
            list.Add((e.Min, 1, new(e.Min.ToString(), type, msg)));
        }
        if (c.Halftime || m > Half) list.Add((Half, 2, new(Half.ToString(), "HALFTIME", $"Half-time ({At(Half)})")));
        if (m > Half) list.Add((Half + 1, 0, new((Half + 1).ToString(), "START2HALF", "Second half")));
        if (c.Status == 3) list.Add((90, 9, new("90", "END", $"Full-time ({At(90)})")));
        return list.OrderBy(x => x.min).ThenBy(x => x.rank).Select(x => x.item).ToList();
    }

    static StandingOut Standing(SeedGame g)
    {
        List<StatusOut> Of(string side) => (g.Form.GetValueOrDefault(side) ?? "").Select(ch => new StatusOut(ch.ToString())).ToList();
        return new StandingOut(Of("home"), Of("away"));
    }

    static long FormPoints(SeedGame g, string side) =>
        (g.Form.GetValueOrDefault(side) ?? "").Sum(ch => ch == 'w' ? 3 : ch == 'd' ? 1 : 0);

    static LineupSideOut Side(SeedSide s)
    {
        static PlayerOut P(string line)
        {
            var p = line.Split('|', 3);
            return new PlayerOut(new NameOut(p[^1]), p.Length == 3 && long.TryParse(p[0], out var n) ? n : 0, p.Length == 3 ? p[1] : "");
        }
        return new LineupSideOut(s.Start.Select(P).ToList(), s.Subs.Select(P).ToList());
    }
}
