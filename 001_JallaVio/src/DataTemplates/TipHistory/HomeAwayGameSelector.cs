/*
 * Picks the list cell template for each game row and, before the cell binds, fills that GameItem's
 * display properties. Rows flagged as headlines get the header template. Every other GameItem gets
 * the game cell after its row colour, team logos, start time, score, history result and live-tip
 * texts are set. Anything that is not a GameItem gets null. An exception during setup is reported
 * in the background, and the game cell is still returned.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using JallaVio.Model.REST;
using JallaVio.Model.REST.Config;
using JallaVio.Services;
using Xamarin.Forms;

namespace JallaVio.DataTemplates.TipHistory
{
    public class HomeAwayGameSelector : DataTemplateSelector
    {
        /// <summary>
        /// Both templates are built once in the constructor, and the same instances are handed out
        /// for every row.
        /// </summary>
        readonly DataTemplate homeDataTemplate;
        readonly DataTemplate tipHistotyHeaderView;
        /// <summary>
        /// Supplies the fallback logo and the base path that team image ids are appended to.
        /// </summary>
        readonly RestConfig restConfig = new RestConfig();
        public object WhiteLabel { get; private set; }
        public HomeAwayGameSelector()
        {
            homeDataTemplate = new DataTemplate(typeof(HomeGameViewCell));
            tipHistotyHeaderView = new DataTemplate(typeof(GameOverview.ListViewHeadline));
        }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A null item or one of another type yields no template.
            var game = item as GameItem;
            if (game == null)
            {
                return null;
            }

            // Headline rows return early, so none of the property setup below runs for them.
            if (game.ShowListViewHeadline == true)
                return tipHistotyHeaderView;
            
            try
            {
                // Throws if the container is not a ListView, and the IndexOf call below fails if
                // ItemsSource is not an IList. The catch then returns the game cell with the
                // remaining properties unset.
                var list = (((ListView)container).ItemsSource as IList);

                // Set BackgroundColor for TipList-Item
                game.CellBackgroundColor = "#FFFFFF";

                // Rows alternate by position: index 0 stays white, index 1 is tinted, index 2 is
                // white again. An item not found gives -1, and -1 % 2 is -1, so it is tinted.
                if ((list.IndexOf(item) % 2) != 0)
                {
                    game.CellBackgroundColor = "#F7F8F9";
                    
                }
                
                // Set HomeTeamLogo
                game.HomeTeamLogoSource = restConfig.DefaultTeamLogoImage;
                if(game.Home != null)
                {
                    if (game.Home.Image_Id != null)
                    {
                        // For example, an Image_Id of 42 gives ImagePath + "42.png". A null team
                        // or id keeps the default logo.
                        game.HomeTeamLogoSource = restConfig.ImagePath + game.Home.Image_Id.ToString() + ".png";
                    }
                }
                
                // Set AwayTeamLogo
                game.AwayTeamLogoSource = restConfig.DefaultTeamLogoImage;
                if(game.Away != null)
                {
                    if (game.Away.Image_Id != null)
                    {
                        game.AwayTeamLogoSource = restConfig.ImagePath + game.Away.Image_Id.ToString() + ".png";
                    }
                }
                
                // Set StartTime
				if (game.Time > 0)
				{
					// Time is read as seconds since the Unix epoch in UTC and shown in local time.
					// Minute receives the date and StartTime the clock time. A Time of 0 or less
					// leaves both unchanged.
					DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
					DateTime localTime = epoch.AddSeconds(Convert.ToDouble(game.Time)).ToLocalTime();
                    game.Minute = localTime.ToString("dd.MM.yyyy");
                    game.StartTime = localTime.ToString("HH:mm");
				}

				// A missing score string shows as "0 : 0".
				var score = "0 : 0";
                if (game.Ss != null)
                {
					score = game.Ss;
                }
                game.Score = score;

                // Tiphistory
                if (App.CurrentGamePage == App.CurrentPageForTemplateSelectorType.HistoryGamePage)
                {
                    // Runs only on the history page. If both flags are true, the second block wins
                    // and the row shows as not correct. With no notification, the image is cleared
                    // but the two booleans keep their previous values.
                    game.HistoryOKImageSource = string.Empty;
                    if (game.Notification != null)
                    {
                        if (game.Notification.IsSuccessful == true)
                        {
                            game.IsHistoryCorrect = true;
                            game.IsHistoryNotCorrect = false;
                            game.HistoryOKImageSource = "HistoryIO.png";
                        }
                        if (game.Notification.IsNotSuccessful == true)
                        {
                            game.IsHistoryCorrect = false;
                            game.IsHistoryNotCorrect = true;
                            game.HistoryOKImageSource = "HistoryNIO.png";
                        }
                    }
                }
                // Check if gameRuns for Notification
                game.LivetipInfoLeftVisible = false;
                game.LivetipInfoRightVisible = false;
                game.IsVisibleSecondHalftimeText = false;

                // Notification is availabe
                if(game.Notification != null && game.Notification.NotificationIsSend == true)
                {
                    int percentHome = 0;
                    int percentAway = 0;
                    
                    string scoreNotification = game.Notification.ScoreHome.ToString() + ":" + game.Notification.ScoreAway.ToString();
                    game.LivetipInfo = TranslationTables.Translate("NoHistoryGamesLiveTip") + " " + game.Notification.notificationIsSendMinute + "' (" + scoreNotification + ")";

                    // The cast truncates, so a home share of 0.6 becomes 0 and the tip is placed
                    // on the right side.
                    percentHome = (int)game.Notification.TotalPercentHome;
                    percentAway = (int)game.Notification.TotalPercentAway;

                    // Notification for Home-Team send
                    if (percentHome > 0)
                    {
                        game.LivetipInfoLeftVisible = true;
                        game.LivetipLabelHorizontalOptions = LayoutOptions.StartAndExpand;
                    }
                    else
                    {
                        game.LivetipInfoRightVisible = true;
                        game.LivetipLabelHorizontalOptions = LayoutOptions.EndAndExpand;
                    }
                    
                    // The goal text uses the second score pair, not the score at the time the
                    // notification was sent.
                    string scoredGoal = game.Notification.SecondScoreHome + ":" + game.Notification.SecondScoreAway;

                    // notificationIsScoredMinute show HomeCorridor for GoalShot with minute
                    if(game.Notification.notificationIsScoredMinute != null)
                    {
                        game.LivetipScore = TranslationTables.Translate("NoHistoryGamesGoal") + " " + game.Notification.notificationIsScoredMinute + "' (" + scoredGoal + ")";
                    }

                    // SECONDHALF
                    // Notification for both teams
                    if (game.Notification.NotificationForBothTeams == true)
                    {
                        // A tip for both teams hides both side labels and shows one combined
                        // second-half line instead.
                        game.IsVisibleSecondHalftimeText = true;
                        game.LivetipInfoLeftVisible = false;
                        game.LivetipInfoRightVisible = false;
                        
                        string textLive = TranslationTables.Translate("NoHistoryGamesLiveTip") + " " + game.Notification.notificationIsSendMinute + "': " + TranslationTables.Translate("TextSecondHalf");
                        
                        // secondary event for NotificationIsScoredMinute
                        if (game.Notification.notificationIsScoredMinute != null)
                        {
                            textLive = textLive + " | " + TranslationTables.Translate("NoHistoryGamesGoal") + " " + game.Notification.notificationIsScoredMinute + "' (" + scoredGoal + ")";
                        }

                        game.SecondHalftimeText = textLive;
                        game.BoxViewImageRightVisible = true;
                        game.LabelHorizontalOptions = LayoutOptions.Center;
                    }
                }
                
                return homeDataTemplate;
            }
            catch (Exception ex)
            {
                // The report runs on the thread pool without being awaited, so the list keeps
                // rendering with the game cell.
                Task.Run(() => AnalyticsService.Report(ex));
                Console.WriteLine("Error reading Game item: " + ex.Message);
                return homeDataTemplate;
            }
        }
    }
}
