/*
 * Records notification state for one game: whether it was sent, the scores and totals, success
 * flags and minute text. IsSuccessful and IsNotSuccessful are separate bools, so both can be false
 * before a result, and the second scores are strings rather than longs.
 */
namespace JallaVio.Model.REST
{
    public class NotificationModel
    {
        public bool NotificationIsSend { get; set; }
        public long ScoreHome { get; set; }
        public long ScoreAway { get; set; }
        public long TotalPercentHome { get; set; }
        public long TotalPercentAway { get; set; }
        public bool IsSuccessful { get; set; }
        public bool IsNotSuccessful { get; set; }
        public bool NotificationForBothTeams { get; set; }
        public string notificationIsSendMinute { get; set; }
        public string notificationIsScoredMinute { get; set; }
        public string SecondScoreHome { get; set; }
        public string SecondScoreAway { get; set; }
    }
}
