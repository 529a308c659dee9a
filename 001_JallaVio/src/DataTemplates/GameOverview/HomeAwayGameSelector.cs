/*
 * Prepares each live-game row of a Xamarin.Forms list for display and hands back one shared cell
 * template. For each game item the override writes theme colours, minute and status text,
 * prediction bar sizes, last-five result boxes and Microcharts donut charts onto the item's own
 * view properties, then returns the template built once in the constructor. Screen width from App,
 * theme and purchase state from AppService, and text from TranslationTables all feed these values,
 * and the item's fields are read as they stand at the moment the list asks for a template. An
 * exception is reported through AnalyticsService, and the same template is still returned.
 */
using System;
using System.Collections;
using Xamarin.Forms;
using JallaVio.Model;
using System.Collections.Generic;
using Microcharts;
using SkiaSharp;
using System.Threading.Tasks;
using JallaVio.Services;

namespace JallaVio.DataTemplates.GameOverview
{
    /// <summary>
    /// Picks the cell template for game rows. One template serves every game, and the differences
    /// between rows come only from the values written onto each GameItem before the template is
    /// returned.
    /// </summary>
    public class HomeAwayGameSelector : DataTemplateSelector
    {
        /// <summary>
        /// Created once in the constructor and returned for every game item, including when
        /// preparation throws, so all rows share one HomeGameViewCell template.
        /// </summary>
        readonly DataTemplate homeDataTemplate;
        public object WhiteLabel { get; private set; }

        readonly Model.REST.Config.RestConfig restConfig = new Model.REST.Config.RestConfig();

        /// <summary>
        /// Builds the shared template once, so OnSelectTemplate never allocates a new DataTemplate
        /// per row.
        /// </summary>
        public HomeAwayGameSelector()
        {
            homeDataTemplate = new DataTemplate(typeof(HomeGameViewCell));
        }
        /// <summary>
        /// Prepares the game's display fields as a side effect and returns the shared template;
        /// items that are not GameItem get null. Each call rebuilds the charts, texts and colours
        /// from the item's current data, overwriting what an earlier call wrote.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var game = item as Model.REST.GameItem;
            // Anything other than a GameItem has nothing to prepare and gets no template.
            if (game == null)
            {
                return null;
            }

            try
            {
                // A fresh Random is made per call. Next(-7, 6) yields an integer from -7 to 5
                // inclusive, and this single offset is later added to both the home and the away
                // percentage.
                var rnd = new Random();
                int rndPercents = 0;
                rndPercents = rnd.Next(-7, 6);
                // The container is cast straight to ListView. If it is not one, or its ItemsSource
                // is not an IList, the cast or the IndexOf call below throws, the catch block
                // reports it, and the game is left only partly prepared.
                var listItems = ((ListView)container).ItemsSource as IList;
                // Background colour for the donut charts. It is changed below by the detail page,
                // the theme and each stats pass, before each chart reads it.
                var cellBG = "#151515";
      

                // The border colour also fills the placeholder rings and the charts whose two
                // values are both zero.
                var barChartBorder = "#434343";

                // Dark-theme defaults for the stats charts. The High colour marks the leading
                // side, the Low colour the trailing one, and the Meddle values style the
                // horizontal shot bars. The Light theme block further down replaces several of
                // them.
                var barChartColorHigh = "#33FF00";
                var barChartColorLow = "#434343";
                var barChartColorHighFont = "#000000";
                var barChartColorMeddleLow = "#434343";
                var barChartColorMeddle = "#33FF00";
                var barChartColorMeddleFont = "#FFFFFF";
                // Minute-window button colours. They are crossed over when assigned: a button's
                // text takes a BG value and its background takes a Text value.
                var minBtnActiveTextColor = "#89FE71";
                var minBtnInActiveTextColor = "#434343";
                var minBtnActiveBGColor = "#000000";
                var minBtnInActiveBGColor = "#FFFFFF";


                // The theme check compares the exact string, so any other value keeps the dark
                // colours.
                if (AppService.SelectedThemeString == "Light")
                {
                    minBtnActiveTextColor = "#2ECC71";
                    minBtnInActiveTextColor = "#B9B9B9";
                    minBtnActiveBGColor = "#FFFFFF";
                    minBtnInActiveBGColor = "#000000";
                }

                // Button 1 (the 10-minute window) starts active and buttons 2 and 3 start
                // inactive. The stats loop restyles them when MinStatsActiveMin picks another
                // window.
                game.MinStatsButton1TextColor = minBtnActiveBGColor;
                game.MinStatsButton1BGColor = minBtnActiveTextColor;

                game.MinStatsButton2TextColor = minBtnInActiveBGColor;
                game.MinStatsButton2BGColor = minBtnInActiveTextColor;

                game.MinStatsButton3TextColor = minBtnInActiveBGColor;
                game.MinStatsButton3BGColor = minBtnInActiveTextColor;

                // Buttons 2 and 3 stay hidden unless Stats15 or Stats20 is present, which is
                // checked further down.
                game.MinStatsShowButton2 = false;
                game.MinStatsShowButton3 = false;

                game.HasStats10 = false;

                game.CellBackgroundColor = "#151515";

                // IndexOf looks the item up in the list's source. An item that is not found gives
                // -1, and -1 % 2 is -1, so it also counts as odd here.
                if (listItems.IndexOf(item) % 2 != 0)
                {
                    cellBG = "#151515";
                    game.CellBackgroundColor = "#151515";

                }

                // The minute text is GoalMinute followed by a minute mark, e.g. 67 gives "67'".
                game.GoalMinuteText = game.GoalMinute + "'";

                // The three detail panes start with the normal stats visible. The DeltaStatsActive
                // and MinStatsActive checks below switch them, and the minute view wins when both
                // flags are set.
                game.ShowStatsDetail = true;
                game.ShowDeltaStatsDetail = false;
                game.ShowMinStatsDetail = false;

                game.MinStatsIconVisible = false;
                game.MinStatsActiveIconVisible = false;
                game.GameID = game.Id;



                game.CellBalkenColor = "green";

                // List-row frame defaults. A game shown on the detail page overrides the margin,
                // shadow and background below.
                game.ListViewFrameMargin = new Thickness(16, 8, 16, 8);
                game.ListViewFrameShadow = true;
                game.ListViewFrameBackground = "#151515";

                // The switch icon is offered only when delta stats exist, and it is swapped for
                // its active variant when the delta view is on.
                game.SwitchIconVisible = game.HasStatsDelta;
                game.SwitchIconActiveVisible = false;

                game.InfoTextFontColor = "#FFFFFF";

                game.StandingRow = 0;
                game.IsStandingActive = false;

                // Having Stats10 is what enables the minute-stats feature. HasStats10String joins
                // the id with "true", e.g. id 42 gives "42true".
                if (game.Stats10 != null)
                {
                    game.HasStats10 = true;
                    game.HasStats10String = game.Id.ToString() + "true";

                    // Exactly one of the two minute icons becomes visible: the active one when the
                    // minute view is on, the plain one otherwise.
                    if (game.MinStatsActive == true)
                    {
                        game.MinStatsActiveIconVisible = true;
                    }
                    else
                    {
                        game.MinStatsIconVisible = true;
                    }
                }

                if (game.DeltaStatsActive)
                {
                    game.ShowStatsDetail = false;
                    game.ShowDeltaStatsDetail = true;

                    game.SwitchIconVisible = false;
                    game.SwitchIconActiveVisible = true;
                }

                // This check runs after the delta check so that the minute view overrides it. The
                // switch icon state set by the delta check is left unchanged.
                if (game.MinStatsActive)
                {
                    game.ShowStatsDetail = false;
                    game.ShowDeltaStatsDetail = false;
                    game.ShowMinStatsDetail = true;
                }

                // The detail page value must match exactly. It removes the frame margin and shadow
                // and turns on the last-results row, 24 units high.
                if (game.DetailPage == "Detail")
                {
                    game.ListViewFrameMargin = new Thickness(0, 0, 0, 0);
                    game.ListViewFrameShadow = false;
                    game.ListViewFrameBackground = "#000000";

                    game.FavoritIconVisible = true; //App Store Anforderung

                    cellBG = "#000000";

                    game.StandingRow = 24;
                    game.IsStandingActive = true;
                    // Standing, Home and Away must be non-null here, because a null throws into
                    // the catch. The boxes are filled only when at least one side has results.
                    if (game.Standing.Home.Count > 0 || game.Standing.Away.Count > 0)
                    {

                        // boxColor and boxTextColor are not reset between entries or between the
                        // two sides. A status other than "w", "d" or "l" therefore keeps the
                        // colours of the box filled just before it, and before any box is filled
                        // they are empty strings.
                        var boxColor = "";
                        var boxTextColor = "";
                        var boxColorWin = "#89FE71";
                        var boxColorNeutral = "#F1C40F";
                        var boxColorLoss = "#E74C3C";

                        var boxTColorWin = "#000000";
                        var boxTColorNeutral = "#000000";
                        var boxTColorLoss = "#FFFFFF";

                        // Pass 0 fills the home team's view object from Standing.Home, and pass 1
                        // fills the away team's from Standing.Away.
                        for (var i = 0; i <= 1; i++)
                        {

                            // Starts on the home side before the i checks; the i == 0 branch sets
                            // the same values again.
                            Model.REST.StandingDeatilViewObj selectedStanding = game.ViewStandingHome;
                            List<Model.REST.StandingItemsModel> standingList = game.Standing.Home;
                            if (i == 0)
                            {
                                selectedStanding = game.ViewStandingHome;
                                standingList = game.Standing.Home;

                            }
                            if (i == 1)
                            {
                                selectedStanding = game.ViewStandingAway;
                                standingList = game.Standing.Away;
                            }
                            // Up to five entries fill Match1 to Match5 in list order, and entries
                            // past the fifth are ignored. A slot with no entry is not touched, so
                            // its ShowMatch value stays as the view object already had it.
                            if (standingList.Count > 0)
                            {
                                // Status codes pick the colour pair: "w" uses the win colours, "d"
                                // the neutral ones and "l" the loss ones.
                                if (standingList[0].Status == "w")
                                {
                                    boxColor = boxColorWin;
                                    boxTextColor = boxTColorWin;
                                }
                                if (standingList[0].Status == "d")
                                {
                                    boxColor = boxColorNeutral;
                                    boxTextColor = boxTColorNeutral;
                                }
                                if (standingList[0].Status == "l")
                                {
                                    boxColor = boxColorLoss;
                                    boxTextColor = boxTColorLoss;
                                }
                                // The box text is the raw status code, and ShowMatch1 turns the
                                // first box on.
                                selectedStanding.Match1Text = standingList[0].Status;
                                selectedStanding.ShowMatch1 = true;
                                selectedStanding.Match1Color = boxColor;
                                selectedStanding.Match1TextColor = boxTextColor;
                            }
                            if (standingList.Count > 1)
                            {
                                if (standingList[1].Status == "w")
                                {
                                    boxColor = boxColorWin;
                                    boxTextColor = boxTColorWin;
                                }
                                if (standingList[1].Status == "d")
                                {
                                    boxColor = boxColorNeutral;
                                    boxTextColor = boxTColorNeutral;
                                }
                                if (standingList[1].Status == "l")
                                {
                                    boxColor = boxColorLoss;
                                    boxTextColor = boxTColorLoss;
                                }
                                selectedStanding.Match2Text = standingList[1].Status;
                                selectedStanding.ShowMatch2 = true;
                                selectedStanding.Match2Color = boxColor;
                                selectedStanding.Match2TextColor = boxTextColor;
                            }

                            if (standingList.Count > 2)
                            {
                                if (standingList[2].Status == "w")
                                {
                                    boxColor = boxColorWin;
                                    boxTextColor = boxTColorWin;
                                }
                                if (standingList[2].Status == "d")
                                {
                                    boxColor = boxColorNeutral;
                                    boxTextColor = boxTColorNeutral;
                                }
                                // From the third box on, the loss text colour is written as a
                                // literal with the same value as boxTColorLoss.
                                if (standingList[2].Status == "l")
                                {
                                    boxColor = boxColorLoss;
                                    boxTextColor = "#FFFFFF";
                                }
                                selectedStanding.Match3Text = standingList[2].Status;
                                selectedStanding.ShowMatch3 = true;
                                selectedStanding.Match3Color = boxColor;
                                selectedStanding.Match3TextColor = boxTextColor;
                            }

                            if (standingList.Count > 3)
                            {
                                if (standingList[3].Status == "w")
                                {
                                    boxColor = boxColorWin;
                                    boxTextColor = boxTColorWin;
                                }
                                if (standingList[3].Status == "d")
                                {
                                    boxColor = boxColorNeutral;
                                    boxTextColor = boxTColorNeutral;
                                }
                                if (standingList[3].Status == "l")
                                {
                                    boxColor = boxColorLoss;
                                    boxTextColor = "#FFFFFF";
                                }
                                selectedStanding.Match4Text = standingList[3].Status;
                                selectedStanding.ShowMatch4 = true;
                                selectedStanding.Match4Color = boxColor;
                                selectedStanding.Match4TextColor = boxTextColor;
                            }

                            if (standingList.Count > 4)
                            {
                                if (standingList[4].Status == "w")
                                {
                                    boxColor = boxColorWin;
                                    boxTextColor = boxTColorWin;
                                }
                                if (standingList[4].Status == "d")
                                {
                                    boxColor = boxColorNeutral;
                                    boxTextColor = boxTColorNeutral;
                                }
                                if (standingList[4].Status == "l")
                                {
                                    boxColor = boxColorLoss;
                                    boxTextColor = "#FFFFFF";
                                }
                                selectedStanding.Match5Text = standingList[4].Status;
                                selectedStanding.ShowMatch5 = true;
                                selectedStanding.Match5Color = boxColor;
                                selectedStanding.Match5TextColor = boxTextColor;
                            }
                        }

                    }
                }

                // The Light theme is applied after the detail-page block so that its backgrounds
                // win. On the detail page the frame and the chart background take a separate
                // detail value instead of the light cell colour.
                if (AppService.SelectedThemeString == "Light")
                {
                    game.ListViewFrameBackground = "#FFFFFF";
                    game.CellBackgroundColor = "#FFFFFF";
                    game.InfoTextFontColor = "#FFFFFF";

                    barChartBorder = "#B9B9B9";

                    barChartColorMeddleLow = "#434343";
                    barChartColorMeddle = "#33FF00";
                    barChartColorMeddleFont = "#000000";
                    barChartColorHighFont = "#000000";

                    barChartColorHigh = "#2ECC71";
                    barChartColorLow = "#B9B9B9";
                    cellBG = "#FFFFFF";

                    if (game.DetailPage == "Detail")
                    {
                        game.ListViewFrameBackground = "#F1F1F1";
                        cellBG = "#F1F1F1";
                    }
                }





                // Tm is formatted to two digits, e.g. 7 becomes "07'". Without a Timer, Minute
                // keeps whatever value it had before.
                if (game.Timer != null)
                {
                    game.Minute = game.Timer.Tm.ToString("00") + "'";
                }

                // The halftime flags are reset first, so a game no longer at halftime clears them.
                game.IsHalftimeLabel = "false";
                game.IsVisibleHaltimeText = false;
                // Halftime replaces the minute with translated text. The end-of-game check below
                // runs afterwards and overrides it.
                if (game.Halftime == true)
                {
                    game.Minute = TranslationTables.Translate("GameHalftime");
                    game.IsHalftimeLabel = "true";
                    game.IsVisibleHaltimeText = true;
                }

                // Same reset-then-set pattern for the end-of-game text and the pressure box.
                game.IsVisibleEndTimeText = false;
                game.IsVisiblePressureBox = true;
                // Time_Status is parsed as an integer, so a null or non-numeric value throws into
                // the catch. Any value above 1 counts as ended: Minute is replaced, the halftime
                // text is hidden and the pressure box is removed. Later checks compare the raw
                // string with "3" instead.
                if (int.Parse(game.Time_Status) > 1)
                {
                    game.Minute = TranslationTables.Translate("GameEndtime");
                    game.IsHalftimeLabel = "false";
                    game.IsVisibleHaltimeText = false;
                    game.IsVisibleEndTimeText = true;
                    game.IsVisiblePressureBox = false;
                }

                // Both stay 0 unless a premium user has a calculation, which keeps the bars empty
                // and the labels blank further down.
                int totalPercentHome = 0;
                int totalPercentAway = 0;
                // Ss is used as the score text as it stands; without it the score reads "0 : 0".
                var score = "0 : 0";
                if (game.Ss != null)
                {
                    score = game.Ss;
                }

                // Without CalculationAppView, none of the percentage, bar colour or
                // calculation-text fields in this block are touched.
                if (game.CalculationAppView != null)
                {
                    if (AppService.PurchaseSate == AppService.PurchaseStates.Premium)
                    {



                        // The cast to int drops any fraction, e.g. 63.8 becomes 63.
                        totalPercentHome = (int) game.CalculationAppView.TotalPercentHome;
                        totalPercentAway = (int) game.CalculationAppView.TotalPercentAway;


                         

                        // The random offset is applied only to a running prediction: above 0, not
                        // at halftime, Time_Status not "3", and not already exactly 100. A result
                        // of 100 or more is held at 99, so only an unmodified 100 reaches the
                        // recommendation display. For example, 96 + 5 gives 99 and 60 - 7 gives
                        // 53. Values of 7 or less can drop to 0 or below, and the later > 0 tests
                        // then treat them as no percentage.
                        if (totalPercentHome > 0 && !game.IsVisibleHaltimeText && game.Time_Status != "3" && totalPercentHome != 100)
                        {
                            if (totalPercentHome + rndPercents >= 100)
                            {
                                totalPercentHome = 99;
                            }
                            else
                            {
                                totalPercentHome = totalPercentHome + rndPercents;

                            }
                        }


                        // Same rule for the away side, using the same offset as the home side.
                        if (totalPercentAway > 0 && !game.IsVisibleHaltimeText && game.Time_Status != "3" && totalPercentAway != 100)
                        {
                            if (totalPercentAway + rndPercents >= 100)
                            {
                                totalPercentAway = 99;
                            }
                            else
                            {
                                totalPercentAway = totalPercentAway + rndPercents;

                            }
                        }




                        // This test uses the offset values, so the offset can move a game across
                        // the 55 threshold; e.g. 58 with -7 becomes 51 and turns the bar orange.
                        if ((totalPercentHome > 0 && totalPercentHome < 55) || (totalPercentAway > 0 && totalPercentAway < 55))
                        {
                            game.CellBalkenColor = "orange";
                        }



                        // This test uses the raw percentages, not the offset ones. When neither
                        // side has a value yet and the game is not at status "3", the analysis
                        // text replaces the animation.
                        if ((int)game.CalculationAppView.TotalPercentHome <= 0 && (int)game.CalculationAppView.TotalPercentAway <= 0 && game.Time_Status != "3")
                        {

                            //Algorithmus läuft... GameAnalyse
                            game.showBoxCalculationText = true;
                            game.showBoxAnimationView = false;
                            game.BoxCalculationText = TranslationTables.Translate("GameAnalyse"); //GameAnalyse
                        }

                        //79
                        if (game.Timer?.Tm >= 79 && game.Time_Status != "3" && (int)game.CalculationAppView.TotalPercentHome < 100 && (int)game.CalculationAppView.TotalPercentAway < 100)
                        {
                            // From minute 79 on, a running game whose tips have not reached 100 is
                            // marked red and shows the "result being checked" text. A game without
                            // a timer has no minute, as for the minute text above.
                            game.CellBalkenColor = "red";

                            //Ergebniss wird geprüft
                            game.showBoxCalculationText = false;

                            // Sets the late-game analysis flag; only the under-15-minutes block at
                            // the end of the method clears it again.
                            game.IsVisibleGameAnalyse79 = true;
                            game.IsVisibleBallAnimation = "true";
                            game.BoxCalculationText = TranslationTables.Translate("GameAnalyse79");  //GameAnalyse79
                        }
                        else
                        {
                            //Animation anzeigen
                            game.IsVisibleBallAnimation = "true";
                        }


                    }
                    else
                    {
                        // Non-premium users see only the translated notice for this key, and their
                        // percentages stay 0.
                        game.BoxCalculationText = TranslationTables.Translate("OmlyInPremium");
                        game.showBoxCalculationText = true;
                    }


                }



                // GameStatus mirrors the raw Time_Status string.
                game.GameStatus = game.Time_Status;


                game.Score = score;

                // In the list the bar width leaves 32 units on each side, e.g. ScreenWidth 375
                // gives 311. On the detail page only 32 in total is taken off, giving 343.
                double statsBarWidth = App.ScreenWidth - 32 - 32;


                double statsBoxWidth = App.ScreenWidth - 32 - 32;


                if (game.DetailPage == "Detail")
                {
                    statsBarWidth = App.ScreenWidth - 32;
                    statsBoxWidth = App.ScreenWidth - 32;

                }



                // Pixel100 is the full bar width and Pixel1 the width of one percent, e.g. 311
                // gives "3.11". Both are strings formatted with the current culture.
                game.Pixel100 = statsBarWidth.ToString();
                game.Pixel1 = (statsBarWidth / 100).ToString();

                // Home bar length in units, e.g. 60 % of a 311-unit bar gives 186.6.
                game.BoxHomePercentage = (statsBarWidth / 100) * totalPercentHome;        

                // The label uses two digits, e.g. 7 becomes "07 %"; a value of 0 or less leaves
                // the label empty.
                if (totalPercentHome > 0)
                {
                    game.BoxHomePercentageValue = totalPercentHome.ToString("00") + " %";
                }
                else { game.BoxHomePercentageValue = string.Empty; }

                // Exactly 100 shows the recommendation text, with the notification minute appended
                // when it is known.
                if (totalPercentHome == 100)
                {
                    game.BoxHomePercentageValue = TranslationTables.Translate("Recommendation");
                    // notificationIsSendMinute is appended with a minute mark, e.g. 81 gives the
                    // recommendation text followed by " 81'".
                    if (game.Notification?.notificationIsSendMinute != null)
                    {
                        game.BoxHomePercentageValue = TranslationTables.Translate("Recommendation") + " " + game.Notification.notificationIsSendMinute + "'";
                    }
                }

                // The away length uses statsBoxWidth, which is set to the same value as
                // statsBarWidth everywhere in this method.
                game.BoxAwayPercentage = (statsBoxWidth / 100) * totalPercentAway;
                if (totalPercentAway > 0)
                {
                    game.BoxAwayPercentageValue = totalPercentAway.ToString("00") + " %";
                }
                else { game.BoxAwayPercentageValue = string.Empty; }

                if (totalPercentAway == 100)
                {
                    game.BoxAwayPercentageValue = TranslationTables.Translate("Recommendation");
                    if (game.Notification?.notificationIsSendMinute != null)
                    {
                        game.BoxAwayPercentageValue = TranslationTables.Translate("Recommendation") + " " + game.Notification.notificationIsSendMinute + "'"; ;
                    }
                }

                // Only one bar image is shown: a home value shows the right-hand image and an away
                // value the left-hand one.
                game.BoxViewImageLeftVisible = false;
                game.BoxViewImageRightVisible = false;
                if (totalPercentHome > 0)
                {
                    game.BoxViewImageRightVisible = true;
                    game.LabelHorizontalOptions = LayoutOptions.StartAndExpand;
                    // PercendReal holds the percentage as two digits, e.g. "08".
                    game.PercendReal = totalPercentHome.ToString("00");

                    game.BarViewStackLayoutOrientation = LayoutOptions.StartAndExpand;
                }
                // This runs after the home check, so when both sides have a value the away side
                // wins. Its length and label overwrite the home fields, and the layout aligns to
                // the end.
                if (totalPercentAway > 0)
                {
                    game.BoxHomePercentage = game.BoxAwayPercentage;
                    game.BoxViewImageLeftVisible = true;
                    game.LabelHorizontalOptions = LayoutOptions.EndAndExpand;
                    // Concatenating with empty strings just copies the away label.
                    game.BoxHomePercentageValue = "" + game.BoxAwayPercentageValue + "";

                    game.BarViewStackLayoutOrientation = LayoutOptions.EndAndExpand;

                    game.PercendReal = totalPercentAway.ToString("00");
                }

                // When the notification covers both teams and either side is at 100, the label is
                // centred instead.
                if (game.Notification != null && game.Notification.NotificationForBothTeams == true)
                {
                    if (totalPercentHome == 100 || totalPercentAway == 100)
                    {
                        game.LabelHorizontalOptions = LayoutOptions.Center;
                    }
                }


                // Taken after the away overwrite, so it reflects whichever side ended up in
                // BoxHomePercentage.
                game.PixelReal = game.BoxHomePercentage.ToString();

                game.GameAnalyse = TranslationTables.Translate("GameAnalyse");
                // A null Timer makes the lifted comparison false, so the early-game text appears
                // only for a known minute under 15.
                if (game.Timer?.Tm < 15)
                {
                    game.GameAnalyse = TranslationTables.Translate("GameAnalyse20");
                }
                // Placeholder donuts are two equal entries of 2 in the border colour, which draw
                // an even ring. Every chart slot then has something to show when the stats lack
                // the matching key, and the stats loop replaces them for the keys it finds.
                var entries1 = new List<Microcharts.Entry>
                {
                    new Microcharts.Entry(2)
                    {
                        Color = SKColor.Parse(barChartBorder),
                        ValueLabel = "0"
                    },
                    new Microcharts.Entry(2)
                    {
                        Color = SKColor.Parse(barChartBorder),
                        ValueLabel = "0"
                    }
                };


                // A hole radius of 0.75 gives a thin ring, and a text size of 0 draws no labels on
                // the chart. The numbers are carried separately in the Chart*LeftLabel and
                // Chart*RightLabel strings.
                var donutChart1 = new DonutChart
                {
                    Entries = entries1,
                    HoleRadius = 0.75f,
                    LabelTextSize = 0f,
                    Margin = 0f,
                    BackgroundColor = SKColor.Parse(cellBG),
                };
                game.ViewStats.Chart1 = donutChart1;



                var entries2 = new List<Microcharts.Entry>
                {
                    new Microcharts.Entry(2)
                    {
                        Color = SKColor.Parse(barChartBorder),
                        ValueLabel = "0"
                    },
                    new Microcharts.Entry(2)
                    {
                        Color = SKColor.Parse(barChartBorder),
                        ValueLabel = "0"
                    }
                };

                var donutChart2 = new DonutChart
                {
                    Entries = entries2,
                    HoleRadius = 0.75f,
                    LabelTextSize = 0f,
                    Margin = 0f,
                    BackgroundColor = SKColor.Parse(cellBG),
                };

                game.ViewStats.Chart2 = donutChart2;



                var entries3 = new List<Microcharts.Entry>
                {
                    new Microcharts.Entry(2)
                    {
                        Color = SKColor.Parse(barChartBorder),
                        ValueLabel = "0"
                    },
                    new Microcharts.Entry(2)
                    {
                        Color = SKColor.Parse(barChartBorder),
                        ValueLabel = "0"
                    }
                };

                var donutChart3 = new DonutChart
                {
                    Entries = entries3,
                    HoleRadius = 0.75f,
                    LabelTextSize = 0f,
                    Margin = 0f,
                    BackgroundColor = SKColor.Parse(cellBG),
                };

                game.ViewStats.Chart3 = donutChart3;


                /*
                    /// <summary>
                    /// Delta Stats Charts
                    /// </summary>
                */

                var entriesDelta1 = new List<Microcharts.Entry>
                {
                    new Microcharts.Entry(2)
                    {
                        Color = SKColor.Parse(barChartBorder),
                        ValueLabel = "0"
                    },
                    new Microcharts.Entry(2)
                    {
                        Color = SKColor.Parse(barChartBorder),
                        ValueLabel = "0"
                    }
                };


                var donutChartDelta1 = new DonutChart
                {
                    Entries = entriesDelta1,
                    HoleRadius = 0.75f,
                    LabelTextSize = 0f,
                    Margin = 0f,
                    BackgroundColor = SKColor.Parse(cellBG),
                };
                // The delta stats get the same placeholders. The minute-stats view object gets
                // none here, so its charts keep whatever was set before until a matching key
                // replaces them.
                game.ViewDeltaStats.Chart1 = donutChartDelta1;


                var entriesDelta2 = new List<Microcharts.Entry>
                {
                    new Microcharts.Entry(2)
                    {
                        Color = SKColor.Parse(barChartBorder),
                        ValueLabel = "0"
                    },
                    new Microcharts.Entry(2)
                    {
                        Color = SKColor.Parse(barChartBorder),
                        ValueLabel = "0"
                    }
                };


                var donutChartDelta2 = new DonutChart
                {
                    Entries = entriesDelta2,
                    HoleRadius = 0.75f,
                    LabelTextSize = 0f,
                    Margin = 0f,
                    BackgroundColor = SKColor.Parse(cellBG),
                };
                game.ViewDeltaStats.Chart2 = donutChartDelta2;



                var entriesDelta3 = new List<Microcharts.Entry>
                {
                    new Microcharts.Entry(2)
                    {
                        Color = SKColor.Parse(barChartBorder),
                        ValueLabel = "0"
                    },
                    new Microcharts.Entry(2)
                    {
                        Color = SKColor.Parse(barChartBorder),
                        ValueLabel = "0"
                    }
                };


                var donutChartDelta3 = new DonutChart
                {
                    Entries = entriesDelta3,
                    HoleRadius = 0.75f,
                    LabelTextSize = 0f,
                    Margin = 0f,
                    BackgroundColor = SKColor.Parse(cellBG),
                };
                game.ViewDeltaStats.Chart3 = donutChartDelta3;


                // Width of one side of the shot bars, e.g. (375 - 72) / 2 = 151.5 in the list and
                // (375 - 40) / 2 = 167.5 on the detail page. The off-target bar also uses this
                // width.
                var barMiddleHomeWidth = (App.ScreenWidth - 72) / 2;
                var barMiddleAwayWidth = (App.ScreenWidth - 72) / 2;


                if (game.DetailPage == "Detail")
                {
                    barMiddleHomeWidth = (App.ScreenWidth - 40) / 2;
                    barMiddleAwayWidth = (App.ScreenWidth - 40) / 2;

                }

                // Three donuts share the width left after 48 units of spacing and 64 of padding,
                // e.g. (375 - 112) / 3 ≈ 87.7.
                game.MaxDonutWidth = (App.ScreenWidth - 48 - 64) / 3; // - 48 = 3 * 16 Abstand Donut - Breite 64 / 3

                // Cell width for each donut without the spacing, e.g. (375 - 64) / 3 ≈ 103.7.
                // Unlike MaxDonutWidth it has no cap.
                game.MaxDonutCellWidth = (App.ScreenWidth - 64) / 3;

                // Bar cells use the one-side width computed above.
                game.MaxBarCellWidth = barMiddleHomeWidth;
                game.MaxBarWidth = barMiddleHomeWidth;


                // Row height follows the donut width, truncated to an int, plus 306 for the rest
                // of the cell, e.g. 87 + 306 = 393 for ScreenWidth 375. It uses the list formula
                // even on the detail page.
                game.MaxViewCellHeight = (int)((App.ScreenWidth - 48 - 64) / 3);
                game.MaxViewCellHeight = game.MaxViewCellHeight + 306;

                // Repeats the detail bar widths set above and widens the donuts, e.g. (375 - 80) /
                // 3 ≈ 98.3.
                if (game.DetailPage == "Detail")
                {
                    barMiddleHomeWidth = (App.ScreenWidth - 40) / 2;
                    barMiddleAwayWidth = (App.ScreenWidth - 40) / 2;

                    game.MaxDonutWidth = (App.ScreenWidth - 48 - 32) / 3;
                }
                // Once the width passes 100 it is set to a fixed 90. For example, ScreenWidth 414
                // gives about 100.7 in the list and becomes 90, while a width of exactly 100 is
                // kept.
                if (game.MaxDonutWidth > 100)
                {
                    game.MaxDonutWidth = 90;
                }

                // The loop below starts from the regular stats and their view object; later passes
                // reassign these two variables.
                Dictionary<string, List<long>> stats = game.Stats;
                Model.REST.StatsObj viewStats = game.ViewStats;


                // The bar font colours are set before the passes, so these fields have a value
                // even when a stats set has no on_target or off_target entry.
                viewStats.BarMiddleHomeFontColor = barChartColorMeddleFont;
                viewStats.BarMiddleAwayFontColor = barChartColorMeddleFont;

                viewStats.BarRightHomeFontColor = barChartColorMeddleFont;
                viewStats.BarRightAwayFontColor = barChartColorMeddleFont;

                game.ViewDeltaStats.BarMiddleHomeFontColor = barChartColorMeddleFont;
                game.ViewDeltaStats.BarMiddleAwayFontColor = barChartColorMeddleFont;

                game.ViewDeltaStats.BarRightHomeFontColor = barChartColorMeddleFont;
                game.ViewDeltaStats.BarRightAwayFontColor = barChartColorMeddleFont;


                // The 15- and 20-minute buttons appear only when their stats exist.
                if (game.Stats15 != null)
                {
                    game.MinStatsShowButton2 = true;

                }

                if (game.Stats20 != null)
                {
                    game.MinStatsShowButton3 = true;

                }
                // Three passes. Pass 0 writes the regular stats into ViewStats, pass 1 writes the
                // delta stats into ViewDeltaStats when HasStatsDelta is set, and pass 2 writes the
                // minute window named by MinStatsActiveMin into ViewMinStats when Stats10 exists.
                // A pass may change the chart and background colours first, and those changes
                // carry into later passes.
                for (var s = 0; s <= 2; s++)
                {
                    if (s == 1)
                    {
                        if (game.HasStatsDelta)
                        {
                            stats = game.StatsDelta;
                            viewStats = game.ViewDeltaStats;

                            // The delta charts get their own background and border colours for
                            // each theme.
                            if (AppService.SelectedThemeString == "Light")
                            {
                                barChartBorder = "#FFFFFF";
                                cellBG = "#D6D6D6";
                                barChartColorLow = "#FFFFFF";
                            }

                            else
                            {
                                barChartBorder = "#000000";
                                cellBG = "#404040";
                                barChartColorLow = "#000000";
                            }
                        }
                    }
                    if (s == 2)
                    {
                        // Restores the normal chart colours after the delta pass changed them.
                        if (game.Stats10 != null)
                        {


                            if (AppService.SelectedThemeString == "Light")
                            {
                                barChartBorder = "#B9B9B9";
                                cellBG = "#FFFFFF";
                                barChartColorLow = "#B9B9B9";
                            }

                            else
                            {
                                barChartBorder = "#434343";
                                barChartColorLow = "#434343";
                                cellBG = "#151515";
                            }
                            // Only "10", "15" and "20" are matched. The matching button is styled
                            // active and the other two inactive.
                            if (game.MinStatsActiveMin == "10")
                            {
                                stats = game.Stats10;
                                viewStats = game.ViewMinStats;

                                game.MinStatsButton1TextColor = minBtnActiveBGColor;
                                game.MinStatsButton1BGColor = minBtnActiveTextColor;

                                game.MinStatsButton2TextColor = minBtnInActiveBGColor;
                                game.MinStatsButton2BGColor = minBtnInActiveTextColor;

                                game.MinStatsButton3TextColor = minBtnInActiveBGColor;
                                game.MinStatsButton3BGColor = minBtnInActiveTextColor;

                            }

                            if (game.MinStatsActiveMin == "15")
                            {
                                stats = game.Stats15;
                                viewStats = game.ViewMinStats;

                                game.MinStatsButton2TextColor = minBtnActiveBGColor;
                                game.MinStatsButton2BGColor = minBtnActiveTextColor;

                                game.MinStatsButton1TextColor = minBtnInActiveBGColor;
                                game.MinStatsButton1BGColor = minBtnInActiveTextColor;

                                game.MinStatsButton3TextColor = minBtnInActiveBGColor;
                                game.MinStatsButton3BGColor = minBtnInActiveTextColor;


                            }


                            if (game.MinStatsActiveMin == "20")
                            {
                                stats = game.Stats20;
                                viewStats = game.ViewMinStats;

                                game.MinStatsButton3TextColor = minBtnActiveBGColor;
                                game.MinStatsButton3BGColor = minBtnActiveTextColor;

                                game.MinStatsButton2TextColor = minBtnInActiveBGColor;
                                game.MinStatsButton2BGColor = minBtnInActiveTextColor;

                                game.MinStatsButton1TextColor = minBtnInActiveBGColor;
                                game.MinStatsButton1BGColor = minBtnInActiveTextColor;

                            }
                        }
                    }
                    // The selected stats set must be non-null, so a chosen Stats15 or Stats20 that
                    // is null skips pass 2's drawing.
                    if ((s == 0 && stats != null) || (s == 1 && game.HasStatsDelta && stats != null) || (s == 2 && stats != null))
                    {
                        // Each value list is read as index 0 and index 1 for the two sides, so
                        // every entry needs at least two numbers or the indexing throws into the
                        // catch. Keys that are not matched below are ignored.
                        foreach (var statEntry in stats)
                        {



                            if (statEntry.Key == "dangerous_attacks")
                            {
                                SKColor barColorHome;
                                SKColor barColorAway;
                                float barColorHomeValue;
                                float barColorAwayValue;

                                // When both values are zero, the chart draws the same even
                                // placeholder ring as the defaults. Otherwise each slice is
                                // coloured High when its value is at least the other's, so a tie
                                // colours both High; e.g. 12 and 5 make the 12 slice High and the
                                // 5 slice Low.
                                if (statEntry.Value[1] == 0 && statEntry.Value[0] == 0)
                                {
                                    barColorHome = SKColor.Parse(barChartBorder);
                                    barColorAway = SKColor.Parse(barChartBorder);
                                    barColorHomeValue = 2;
                                    barColorAwayValue = 2;
                                }
                                else
                                {
                                    barColorHome = SKColor.Parse(statEntry.Value[1] >= statEntry.Value[0] ? barChartColorHigh : barChartColorLow);
                                    barColorAway = SKColor.Parse(statEntry.Value[0] >= statEntry.Value[1] ? barChartColorHigh : barChartColorLow);
                                    barColorHomeValue = statEntry.Value[1];
                                    barColorAwayValue = statEntry.Value[0];
                                }







                                // The first slice takes index 1 and the second index 0, while the
                                // left label below shows index 0 and the right label index 1.
                                var entries = new List<Microcharts.Entry>
                                {
                                    new Microcharts.Entry(barColorHomeValue)
                                    {
                                        Color = barColorHome,
                                        ValueLabel = statEntry.Value[1].ToString()
                                    },
                                    new Microcharts.Entry(barColorAwayValue)
                                    {
                                        Color = barColorAway,
                                        ValueLabel =  statEntry.Value[0].ToString()
                                    }
                                };



                                var donutChart = new DonutChart
                                {
                                    Entries = entries,
                                    HoleRadius = 0.75f,
                                    LabelTextSize = 0f,
                                    Margin = 0f,
                                    BackgroundColor = SKColor.Parse(cellBG),
                                };

                                // dangerous_attacks goes into Chart2, possession_rt into Chart3
                                // and attacks into Chart1, whatever order the dictionary yields
                                // them in.
                                viewStats.Chart2 = donutChart;
                                viewStats.Chart2LeftLabel = statEntry.Value[0].ToString();
                                viewStats.Chart2RightLabel = statEntry.Value[1].ToString();
                            }

                            // Same drawing rule as above, written to Chart3.
                            if (statEntry.Key == "possession_rt")
                            {
                                SKColor barColorHome;
                                SKColor barColorAway;
                                float barColorHomeValue;
                                float barColorAwayValue;

                                if (statEntry.Value[1] == 0 && statEntry.Value[0] == 0)
                                {
                                    barColorHome = SKColor.Parse(barChartBorder);
                                    barColorAway = SKColor.Parse(barChartBorder);
                                    barColorHomeValue = 2;
                                    barColorAwayValue = 2;
                                }
                                else
                                {
                                    barColorHome = SKColor.Parse(statEntry.Value[1] >= statEntry.Value[0] ? barChartColorHigh : barChartColorLow);
                                    barColorAway = SKColor.Parse(statEntry.Value[0] >= statEntry.Value[1] ? barChartColorHigh : barChartColorLow);
                                    barColorHomeValue = statEntry.Value[1];
                                    barColorAwayValue = statEntry.Value[0];
                                }



                                var entries = new List<Microcharts.Entry>
                                {
                                    new Microcharts.Entry(barColorHomeValue)
                                    {
                                        Color = barColorHome,
                                        ValueLabel = statEntry.Value[1].ToString()
                                    },
                                    new Microcharts.Entry(barColorAwayValue)
                                    {
                                        Color = barColorAway,
                                        ValueLabel = statEntry.Value[0].ToString()
                                    }
                                };



                                var donutChart = new DonutChart
                                {
                                    Entries = entries,
                                    HoleRadius = 0.75f,
                                    LabelTextSize = 0f,
                                    Margin = 0f,
                                    BackgroundColor = SKColor.Parse(cellBG),
                                };

                                viewStats.Chart3 = donutChart;

                                viewStats.Chart3LeftLabel = statEntry.Value[0].ToString();
                                viewStats.Chart3RightLabel = statEntry.Value[1].ToString();
                            }

                            // Same drawing rule, written to Chart1.
                            if (statEntry.Key == "attacks")
                            {
                                SKColor barColorHome;
                                SKColor barColorAway;
                                float barColorHomeValue;
                                float barColorAwayValue;

                                if (statEntry.Value[1] == 0 && statEntry.Value[0] == 0)
                                {
                                    barColorHome = SKColor.Parse(barChartBorder);
                                    barColorAway = SKColor.Parse(barChartBorder);
                                    barColorHomeValue = 2;
                                    barColorAwayValue = 2;
                                }
                                else
                                {
                                    barColorHome = SKColor.Parse(statEntry.Value[1] >= statEntry.Value[0] ? barChartColorHigh : barChartColorLow);
                                    barColorAway = SKColor.Parse(statEntry.Value[0] >= statEntry.Value[1] ? barChartColorHigh : barChartColorLow);
                                    barColorHomeValue = statEntry.Value[1];
                                    barColorAwayValue = statEntry.Value[0];
                                }



                                var entries = new List<Microcharts.Entry>
                                {
                                    new Microcharts.Entry(barColorHomeValue)
                                    {
                                        Color = barColorHome,
                                        ValueLabel = statEntry.Value[1].ToString()
                                    },
                                    new Microcharts.Entry(barColorAwayValue)
                                    {
                                        Color = barColorAway,
                                        ValueLabel = statEntry.Value[0].ToString()
                                    }
                                };



                                var donutChart = new DonutChart
                                {
                                    Entries = entries,
                                    HoleRadius = 0.75f,
                                    LabelTextSize = 0f,
                                    Margin = 0f,
                                    BackgroundColor = SKColor.Parse(cellBG),
                                };

                                viewStats.Chart1 = donutChart;

                                viewStats.Chart1LeftLabel = statEntry.Value[0].ToString();
                                viewStats.Chart1RightLabel = statEntry.Value[1].ToString();
                            }

                            // on_target fills the middle bar with each side's share of the total
                            // in percent, e.g. 3 and 1 give a total of 4, so 75 and 25.
                            if (statEntry.Key == "on_target")
                            {


                                double barChartTargetHome = 0;
                                double barChartTargetAway = 0;
                                viewStats.BarMiddleHomeValue = statEntry.Value[0].ToString();
                                viewStats.BarMiddleAwayValue = statEntry.Value[1].ToString();

                                // The values are cast to int before summing. A total of 0 leaves
                                // both shares at 0 instead of dividing by zero.
                                int barValue = (int)statEntry.Value[0] + (int)statEntry.Value[1];


                                if (barValue == 0)
                                {
                                    barChartTargetHome = 0d;
                                    barChartTargetAway = 0d;

                                }
                                else
                                {
                                    barChartTargetHome = 100.0 / barValue * (int)statEntry.Value[0];
                                    barChartTargetAway = 100.0 / barValue * (int)statEntry.Value[1];
                                }

                                viewStats.BarMiddleShowHome = false;
                                viewStats.BarMiddleShowAway = false;
                                // The larger side is drawn, and a tie goes to index 0. Its bar
                                // length is one side's width times its share, e.g. 151.5 / 100 *
                                // 75 = 113.625. It takes the leading colour and font, and the
                                // other side keeps the low colour.
                                if ((int)statEntry.Value[0] >= (int)statEntry.Value[1])
                                {

                                    viewStats.BarMiddleHomeHorizontalOptions = LayoutOptions.StartAndExpand;
                                    viewStats.BarMiddlePercentageValue = barMiddleHomeWidth / 100 * barChartTargetHome;
                                    viewStats.BarMiddleHomeColorValue = barChartColorMeddle;
                                    viewStats.BarMiddleAwayColorValue = barChartColorMeddleLow;
                                    viewStats.BarMiddleHomeFontColor = barChartColorHighFont;
                                    viewStats.BarMiddleAwayFontColor = barChartColorMeddleFont;
                                    viewStats.BarMiddleShowHome = true;

                                    // When the other side has 0, its font also switches to the
                                    // leading font colour.
                                    if ((int)statEntry.Value[1] == 0)
                                    {
                                        viewStats.BarMiddleAwayFontColor = barChartColorHighFont;
                                    }


                                }
                                else
                                {
                                    viewStats.BarMiddleHomeHorizontalOptions = LayoutOptions.EndAndExpand;
                                    viewStats.BarMiddlePercentageValue = barMiddleHomeWidth / 100 * barChartTargetAway;
                                    viewStats.BarMiddleAwayColorValue = barChartColorMeddle;
                                    viewStats.BarMiddleHomeColorValue = barChartColorMeddleLow;
                                    viewStats.BarMiddleHomeFontColor = barChartColorMeddleFont;
                                    viewStats.BarMiddleAwayFontColor = barChartColorHighFont;
                                    viewStats.BarMiddleShowAway = true;

                                    if ((int)statEntry.Value[0] == 0)
                                    {
                                        viewStats.BarMiddleHomeFontColor = barChartColorHighFont;
                                    }

                                }

                                // When both values are zero, both fonts go back to the middle font
                                // colour, undoing the branch above.
                                if ((int)statEntry.Value[0] == 0 && (int)statEntry.Value[1] == 0)
                                {
                                    viewStats.BarMiddleHomeFontColor = barChartColorMeddleFont;

                                    viewStats.BarMiddleAwayFontColor = barChartColorMeddleFont;
                                }
                            }

                            // off_target fills the right bar with the same rules, also sized from
                            // barMiddleHomeWidth.
                            if (statEntry.Key == "off_target")
                            {
                                double barChartTargetHome = 0;
                                double barChartTargetAway = 0;
                                viewStats.BarRightHomeValue = statEntry.Value[0].ToString();
                                viewStats.BarRightAwayValue = statEntry.Value[1].ToString();

                                int barValue = (int)statEntry.Value[0] + (int)statEntry.Value[1];


                                if (barValue == 0)
                                {
                                    barChartTargetHome = 0d;
                                    barChartTargetAway = 0d;

                                }
                                else
                                {
                                    barChartTargetHome = 100.0 / barValue * (int)statEntry.Value[0];
                                    barChartTargetAway = 100.0 / barValue * (int)statEntry.Value[1];
                                }
                                // Both show flags are cleared before one side is turned on.
                                viewStats.BarRightShowHome = false;
                                viewStats.BarRightShowAway = false;
                                if ((int)statEntry.Value[0] >= (int)statEntry.Value[1])
                                {
                                    viewStats.BarRightHomeHorizontalOptions = LayoutOptions.StartAndExpand;
                                    viewStats.BarRightPercentageValue = barMiddleHomeWidth / 100 * barChartTargetHome;
                                    viewStats.BarRightHomeColorValue = barChartColorMeddle;
                                    viewStats.BarRightAwayColorValue = barChartColorMeddleLow;
                                    viewStats.BarRightHomeFontColor = barChartColorHighFont;
                                    viewStats.BarRightAwayFontColor = barChartColorMeddleFont;
                                    viewStats.BarRightShowHome = true;

                                    if ((int)statEntry.Value[1] == 0)
                                    {
                                        viewStats.BarRightAwayFontColor = barChartColorHighFont;
                                    }
                                }
                                else
                                {
                                    viewStats.BarRightHomeHorizontalOptions = LayoutOptions.EndAndExpand;
                                    viewStats.BarRightPercentageValue = barMiddleHomeWidth / 100 * barChartTargetAway;
                                    viewStats.BarRightHomeColorValue = barChartColorMeddleLow;
                                    viewStats.BarRightAwayColorValue = barChartColorMeddle;
                                    viewStats.BarRightHomeFontColor = barChartColorMeddleFont;
                                    viewStats.BarRightAwayFontColor = barChartColorHighFont;
                                    viewStats.BarRightShowAway = true;

                                    if ((int)statEntry.Value[0] == 0)
                                    {
                                        viewStats.BarRightHomeFontColor = barChartColorHighFont;
                                    }

                                }

                                if ((int)statEntry.Value[0] == 0 && (int)statEntry.Value[1] == 0)
                                {
                                    viewStats.BarRightHomeFontColor = barChartColorMeddleFont;

                                    viewStats.BarRightAwayFontColor = barChartColorMeddleFont;
                                }
                            }

                            // Counts are shown as plain strings, index 0 for one side and index 1
                            // for the other.
                            if (statEntry.Key == "corners")
                            {
                                viewStats.StatsCornerValue = statEntry.Value[0].ToString();
                                viewStats.StatsAwayCornerValue = statEntry.Value[1].ToString();
                            }


                            if (statEntry.Key == "redcards")
                            {
                                viewStats.StatsRedCardValue = statEntry.Value[0].ToString();
                                viewStats.StatsAwayRedCardValue = statEntry.Value[1].ToString();
                            }

                            // Adds onto whatever StatsRedCardValue holds when this key is reached,
                            // e.g. "1" plus 1 gives "2". That text must parse as an integer, or
                            // int.Parse throws into the catch.
                            if (statEntry.Key == "yellowredcards")
                            {
                                viewStats.StatsRedCardValue = (int.Parse(viewStats.StatsRedCardValue) + (int)statEntry.Value[0]).ToString();
                                viewStats.StatsAwayRedCardValue = (int.Parse(viewStats.StatsAwayRedCardValue) + (int)statEntry.Value[1]).ToString();
                            }

                            if (statEntry.Key == "yellowcards")
                            {
                                viewStats.StatsYellowCardValue = statEntry.Value[0].ToString();
                                viewStats.StatsAwayYellowCardValue = statEntry.Value[1].ToString();
                            }

                        }
                    }
                }



                // Runs last, so an early game (known minute under 15, status not "3") overrides
                // the calculation and late-game texts set earlier. It shows the early-analysis
                // text in the info colour set here.
                if (game.Timer?.Tm < 15 && game.Time_Status != "3")
                {
                    game.IsVisibleAlgorithmus = true;
                    game.IsVisibleGameAnalyse79 = false;
                    game.showBoxCalculationText = true;
                    game.showBoxAnimationView = false;

                    game.BoxCalculationText = TranslationTables.Translate("GameAnalyse20");
                    game.InfoTextFontColor = "#E74C3C";
                }



                // Every prepared game uses the same template; the rows differ only through the
                // fields set above.
                return homeDataTemplate;



            }
            catch (Exception ex)
            {
                // Reporting runs on the thread pool without being awaited, so the list is not held
                // up. The template is still returned, and the row appears with whatever fields
                // were set before the exception.
                Task.Run(() => AnalyticsService.Report(ex));
                return homeDataTemplate;
            }
        }
    }
}
