using System;
using System.Collections.Generic;

namespace JallaVio.Model.REST
{
    /// <summary>
    /// A league, team, player or referee: its name and the id of its logo.
    /// </summary>
    public class TeamModel
    {
        public string Name { get; set; }
        public string Image_Id { get; set; }
    }

    public class TimerModel
    {
        /// <summary>The match minute.</summary>
        public long Tm { get; set; }
    }

    /// <summary>
    /// The last results of both teams, newest first.
    /// </summary>
    public class StandingArrayModel
    {
        public List<StandingItemsModel> Home { get; set; } = new List<StandingItemsModel>();
        public List<StandingItemsModel> Away { get; set; } = new List<StandingItemsModel>();
    }

    public class StandingItemsModel
    {
        /// <summary>"w", "d" or "l".</summary>
        public string Status { get; set; }
    }

    public class UpcomingArrayModel
    {
        public List<UpcomingModel> Today { get; set; } = new List<UpcomingModel>();
        public List<UpcomingModel> Tomorrow { get; set; } = new List<UpcomingModel>();
    }

    /// <summary>
    /// A match that has not started yet; date and clock are shown in the device's time zone.
    /// </summary>
    public class UpcomingModel
    {
        public string Id { get; set; }
        public long Time { get; set; }
        public TeamModel League { get; set; }
        public TeamModel Home { get; set; }
        public TeamModel Away { get; set; }
        public StandingArrayModel Standing { get; set; }
        public long StandingPoints { get; set; }

        DateTime KickOff => DateTimeOffset.FromUnixTimeSeconds(Time).LocalDateTime;
        public string Date => KickOff.ToString("dd.MM.yyyy");
        public string Clock => KickOff.ToString("HH:mm");
        public string LeagueName => League?.Name ?? "";
        public string HomeTeamName => Home?.Name?.ToUpper() ?? "";
        public string AwayTeamName => Away?.Name?.ToUpper() ?? "";

        public StandingDeatilViewObj ViewStandingHome { get; set; } = new StandingDeatilViewObj();
        public StandingDeatilViewObj ViewStandingAway { get; set; } = new StandingDeatilViewObj();
    }
}
