/*
 * Holds one game as received, plus the state a list cell binds to. The received part mirrors
 * GameDetailItem: teams, league, scores, timer, notification, calculations and stats dictionaries.
 * LeagueName, HomeTeamName and AwayTeamName derive display text from the nested TeamModel objects
 * and fall back to an empty string on any failure. The rest are display fields: colors as strings,
 * Xamarin.Forms LayoutOptions, Thickness and ImageSource values, and visibility flags that keep
 * whatever they were last set to. StatsObj collects chart and bar values for one stats view, and
 * Scores wraps The2 with home and away counts.
 */
using System;
using System.Collections.Generic;
using JallaVio.Services;
using Xamarin.Forms;

namespace JallaVio.Model.REST
{
    /// <summary>
    /// Flags start false and strings null unless an initializer below sets them otherwise.
    /// </summary>
    public class GameItem
    {
        public string Id { get; set; }
        public long SportId { get; set; }
        public long Time { get; set; }
        public long TimeStatus { get; set; }
        public string Time_Status { get; set; }
        public TeamModel League { get; set; }
        public TeamModel Home { get; set; }
        public TeamModel Away { get; set; }
        public string Ss { get; set; }
        public string GameMinute { get; set; }
        public string GoalMinute { get; set; }
        public string GoalMinuteText { get; set; }
        public Scores Scores { get; set; }
        public TimerModel Timer { get; set; }
        public NotificationModel Notification { get; set; }
        public CalculationModel Calculation { get; set; }
        public CalculationViewModel CalculationView { get; set; }
        public CalculationViewModel CalculationAppView { get; set; }
        public Dictionary<string, List<long>> Stats { get; set; }
        public Dictionary<string, List<long>> StatsDelta { get; set; }
        public Dictionary<string, List<long>> Stats10 { get; set; }
        public Dictionary<string, List<long>> Stats15 { get; set; }
        public Dictionary<string, List<long>> Stats20 { get; set; }
        public bool DeltaStatsActive { get; set; }
        public bool MinStatsActive { get; set; }
        public bool HasStatsDelta { get; set; }
        public bool HasStats10 { get; set; }
        public string HasStats10String { get; set; } = "";
        public StandingArrayModel Standing { get; set; }

        /// <summary>
        /// Returns the league name as it is, or "" when the name is null, empty or whitespace. A
        /// null League makes reading Name throw, and the catch turns that into "" as well.
        /// </summary>
        public string LeagueName
        {
            get
            {
                try
                {
                    if (String.IsNullOrWhiteSpace(League.Name))
                        return "";
                    else
                        return League.Name;
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Same pattern as LeagueName, but the name is upper-cased with the current culture, so
        /// "Ajax" shows as "AJAX". A null Home or a blank name gives "".
        /// </summary>
        public string HomeTeamName
        {
            get
            {
                try
                {
                    if (String.IsNullOrWhiteSpace(Home.Name))
                        return "";
                    else
                        return Home.Name.ToUpper();
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Mirrors HomeTeamName for the away side: a null Away, a blank name or any exception
        /// yields "", otherwise the upper-cased name.
        /// </summary>
        public string AwayTeamName
        {
            get
            {
                try
                {
                    if (String.IsNullOrWhiteSpace(Away.Name))
                        return "";
                    else
                        return Away.Name.ToUpper();
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Color values here and below are plain strings such as "#FFFFFF", with no format checks.
        /// </summary>
        public string CellBackgroundColor { get; set; }
        public string CellBalkenColor { get; set; }

        /// <summary>
        /// The left and right image box flags are independent; nothing here stops both being true.
        /// </summary>
        public bool BoxViewImageLeftVisible { get; set; }
        public bool BoxViewImageRightVisible { get; set; }
        public String MatchFinishedDate { get; set; }

        public string GameStatus { get; set; }
        public string Pixel1 { get; set; }
        public string Pixel100 { get; set; }
        public string PixelReal { get; set; }
        /// <summary>
        /// LayoutOptions and Thickness come from Xamarin.Forms, which ties this model to that UI
        /// framework.
        /// </summary>
        public LayoutOptions LabelHorizontalOptions { get; set; }
        public LayoutOptions BarViewStackLayoutOrientation { get; set; }
        public string PercendReal { get; set; }
        public bool LivetipInfoLeftVisible { get; set; }
        public bool LivetipInfoRightVisible { get; set; }
        public String LivetipInfo { get; set; }
        public String LivetipScore { get; set; }

        public LayoutOptions LivetipLabelHorizontalOptions { get; set; }

        public String GameAnalyse { get; set; }

        public String GameAnalyse20 { get; set; }

        public bool ShowStatsDetail { get; set; }
        public bool ShowDeltaStatsDetail { get; set; }
        public bool ShowMinStatsDetail { get; set; }

        public String DetailPage { get; set; }

        public bool IsVisibleAlgorithmus { get; set; }
        public bool IsVisibleGameAnalyse79 { get; set; }

        public bool Halftime { get; set; }
        public bool IsHalftime { get; set; }
        public string IsHalftimeLabel { get; set; }
        public string IsNotificationForBothTeamsLabel { get; set; }
        public bool IsVisibleHaltimeText { get; set; }
        public bool IsVisibleSecondHalftimeText { get; set; }
        public bool IsVisibleEndTimeText { get; set; }
        public String SecondHalftimeText { get; set; }
        /// <summary>
        /// GameID sits beside Id; both are strings, and nothing here keeps them equal.
        /// </summary>
        public String GameID { get; set; }
        
        public Boolean showBoxCalculationText { get; set; }
        public String BoxCalculationText { get; set; }
        /// <summary>
        /// A string that starts as "true", not a bool.
        /// </summary>
        public String IsVisibleBallAnimation { get; set; } = "true";

        public bool IsVisiblePressureBox { get; set; } = true;

        public bool showBoxAnimationView { get; set; } = true;

        /// <summary>
        /// Holds a BasePageModel reference that stays null until assigned.
        /// </summary>
        public BasePageModel Base { get; set; }

        public String MenuItemText { get; set; } = "";

        public bool IsGameModel { get; set; } = true;

        //Combitip Detail
        public int CombiTipId { get; set; } = -1;

        /// <summary>
        /// The saved score starts empty, the favorite icon starts visible and both min-stats icons
        /// start hidden.
        /// </summary>
        public bool IsFavoritViewModel { get; set; }
        public string FavoritScoreSaved { get; set; } = "";
        public bool FavoritScoreSavedVisible { get; set; }
        public bool FavoritIconVisible { get; set; } = true;
        public bool MinStatsIconVisible { get; set; }
        public bool MinStatsActiveIconVisible { get; set; }

        //ListViewCell chanchge
        public bool ShowListViewItem { get; set; } = true;
        /// <summary>
        /// List cell defaults: the headline is hidden with empty text, the frame shadow is on and
        /// the background is empty.
        /// </summary>
        public bool ShowListViewHeadline { get; set; }
        public string ListViewHeadline { get; set; } = "";
        public bool IsHistoryCorrect { get; set; }
        public bool IsHistoryNotCorrect { get; set; }
        public bool SwitchIconVisible { get; set; }
        public bool SwitchIconActiveVisible { get; set; } = false;
        public String StartTime { get; set; } = "";
        public Thickness ListViewFrameMargin { get; set; }
        public bool ListViewFrameShadow { get; set; } = true;
        public string ListViewFrameBackground { get; set; } = "";
        /// <summary>
        /// Width and height limits are raw numbers with no stated unit. MaxViewCellHeight also has
        /// a string twin that starts at "0", and nothing here keeps the two in step.
        /// </summary>
        public double MaxBarWidth { get; set; }
        public double MaxBarCellWidth { get; set; }
        public double MaxDonutWidth { get; set; }
        public double MaxDonutCellWidth { get; set; }
        public int MaxViewCellHeight { get; set; }
        public string MaxViewCellHeightString { get; set; } = "0";
        /// <summary>
        /// Initialized from "" through Xamarin.Forms' implicit string-to-ImageSource conversion, so
        /// it is not null at start.
        /// </summary>
        public ImageSource FavoriteImageSource { get; set; } = "";
        public bool IsFavoritActive { get; set; }
        public bool IsFavoritInactive { get; set; }
        public ImageSource MinStatsImageSource { get; set; } = "";
        /// <summary>
        /// MinStatsInactive starts true, while both extra button flags start false.
        /// </summary>
        public bool MinStatsInactive { get; set; } = true;
        public bool MinStatsShowButton2 { get; set; }
        public bool MinStatsShowButton3 { get; set; }
        /// <summary>
        /// One holder each for plain, delta and minute stats, built at construction so bindings
        /// never read null.
        /// </summary>
        public StatsObj ViewStats { get; set; } = new StatsObj();
        public StatsObj ViewDeltaStats { get; set; } = new StatsObj();
        public StatsObj ViewMinStats { get; set; } = new StatsObj();
        public bool ShowChartsHeadlines { get; set; } = true;
        /// <summary>
        /// Info text and all three min-stats buttons start with "#FFFFFF" for both text and
        /// background.
        /// </summary>
        public string InfoTextFontColor { get; set; } = "#FFFFFF";
        public string MinStatsButton1TextColor { get; set; } = "#FFFFFF";
        public string MinStatsButton1BGColor { get; set; } = "#FFFFFF";
        public string MinStatsButton2TextColor { get; set; } = "#FFFFFF";
        public string MinStatsButton2BGColor { get; set; } = "#FFFFFF";
        public string MinStatsButton3TextColor { get; set; } = "#FFFFFF";
        public string MinStatsButton3BGColor { get; set; } = "#FFFFFF";
        public bool IsChangeMin { get; set; }
        public string MinStatsActiveMin { get; set; } = "";
        public bool IsDetailPage { get; set; }
        public bool IsStandingActive { get; set; }
        public long StandingRow { get; set; }
        /// <summary>
        /// Minute and Score are separate display strings beside GameMinute and Ss; nothing here
        /// derives one from the other.
        /// </summary>
        public string Minute { get; set; }
        public string Score { get; set; }
        public string HomeTeamLogoSource { get; set; }
        public string AwayTeamLogoSource { get; set; }
        /// <summary>
        /// The box percentages are doubles with string twins for display, and they are not kept in
        /// step here.
        /// </summary>
        public double BoxHomePercentage { get; set; }
        public double BoxAwayPercentage { get; set; }
        public string BoxHomePercentageValue { get; set; }
        public string BoxAwayPercentageValue { get; set; }
        public Thickness PressureBarBGLeftThickness { get; set; }
        public Thickness PressureBarBGRightThickness { get; set; }
        public string HistoryOKImageSource { get; set; }

        public StandingDeatilViewObj ViewStandingHome { get; set; } = new StandingDeatilViewObj();
        public StandingDeatilViewObj ViewStandingAway { get; set; } = new StandingDeatilViewObj();
    }

    /// <summary>
    /// Holds three Microcharts charts and the bar and label values shown next to them. Every string
    /// starts non-null, mostly "0" or a color, so a fresh object displays zeros.
    /// </summary>
    public class StatsObj
    {
        /// <summary>
        /// Charts stay null until assigned.
        /// </summary>
        public Microcharts.Chart Chart1 { get; set; }
        public Microcharts.Chart Chart2 { get; set; }
        public Microcharts.Chart Chart3 { get; set; }
        public double BarMiddlePercentageValue { get; set; }
        public double BarRightPercentageValue { get; set; }

        public string BarMiddleHomeValue { get; set; } = "0";
        public string BarMiddleAwayValue { get; set; } = "0";
        public string BarMiddleAwayColorValue { get; set; } = "#434343";
        public string BarRightHomeValue { get; set; } = "0";
        public string BarRightAwayValue { get; set; } = "0";
        public string BarRightHomeColorValue { get; set; } = "0";
        public string BarRightAwayColorValue { get; set; } = "0";

        public bool BarMiddleShowHome { get; set; }
        public bool BarMiddleShowAway { get; set; }
        public bool BarRightShowHome { get; set; }
        public bool BarRightShowAway { get; set; }

        /// <summary>
        /// Both home bar layout options start as StartAndExpand.
        /// </summary>
        public LayoutOptions BarMiddleHomeHorizontalOptions { get; set; } = LayoutOptions.StartAndExpand;
        public LayoutOptions BarRightHomeHorizontalOptions { get; set; } = LayoutOptions.StartAndExpand;

        public string BarMiddleHomeColorValue { get; set; } = "#000000";
        public string BarMiddleHomeFontColor { get; set; } = "#000000";
        public string BarMiddleAwayFontColor { get; set; } = "#000000";
        public string BarRightHomeFontColor { get; set; } = "#000000";
        public string BarRightAwayFontColor { get; set; } = "#000000";
        public string StatsCornerValue { get; set; } = "0";
        public string StatsRedCardValue { get; set; } = "0";
        public string StatsYellowCardValue { get; set; } = "0";
        public string StatsAwayCornerValue { get; set; } = "0";
        public string StatsAwayRedCardValue { get; set; } = "0";
        public string StatsAwayYellowCardValue { get; set; } = "0";

        public string Chart1LeftLabel { get; set; } = "0";
        public string Chart1RightLabel { get; set; } = "0";
        public string Chart2LeftLabel { get; set; } = "0";
        public string Chart2RightLabel { get; set; } = "0";
        public string Chart3LeftLabel { get; set; } = "0";
        public string Chart3RightLabel { get; set; } = "0";
    }
    
    /// <summary>
    /// Holds only The2, a pair of home and away counts.
    /// </summary>
    public class Scores
    {
        public The2 The2 { get; set; }
    }

    public class The2
    {
        public long Home { get; set; }
        public long Away { get; set; }
    }
}
