/*
 * Turns string flags held in hidden labels into animations and visibility for the cell.
 * BallAnimation runs an endless iOS loop: while the labels report a visible ball, no halftime and
 * a usable status, it pulses all charts' opacity and, in the premium purchase state, arcs
 * LabelBall left across the cell and back. SetFavoriteIcon picks one of three stats grids and the
 * matching toggle icons, then hides the toggles for stats that are unavailable. StartAnimation
 * assigns one transparent RunningStar chart to all nine chart views and animates it.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using Microcharts.Forms;
using JallaVio.Services;

namespace JallaVio.DataTemplates.GameOverview
{

    public partial class HomeGameViewCell : ViewCell
    {
        async private void BallAnimation()
        {
            // Only iOS enters the loop; on any other platform the method returns at once.
            if (Device.RuntimePlatform == Device.iOS)
            {

                int aniDuration = 0;
                int waitDuration = 0;
                // The loop has no exit condition, so each pass either runs one pulse-and-ball
                // cycle or hides the ball and polls again after 200 ms.
                while (true)
                {
                    // All four checks are plain string comparisons, so "True" with a capital
                    // letter fails the first two tests, and a status of "3" stops the animation.
                    if (LabelIsVisibleBallAnimation.Text == "true" && LabelisHalftime.Text == "false" && !string.IsNullOrWhiteSpace(LabelGameStatus.Text) && LabelGameStatus.Text != "3")
                    {
                        // These fades are started without awaiting, so all nine run together; only
                        // Chart3 is awaited, and the loop resumes after its 500 ms, about one
                        // second per fade-out and fade-in.
                        Chart1.FadeTo(0.6, 500, null);
                        Chart2.FadeTo(0.6, 500, null);
                        Chart11.FadeTo(0.6, 500, null);
                        Chart12.FadeTo(0.6, 500, null);
                        Chart13.FadeTo(0.6, 500, null);
                        ChartMin11.FadeTo(0.6, 500, null);
                        ChartMin12.FadeTo(0.6, 500, null);
                        ChartMin13.FadeTo(0.6, 500, null);
                        await Chart3.FadeTo(0.6, 500, null);

                        Chart1.FadeTo(1, 500, null);
                        Chart2.FadeTo(1, 500, null);
                        Chart11.FadeTo(1, 500, null);
                        Chart12.FadeTo(1, 500, null);
                        Chart13.FadeTo(1, 500, null);
                        ChartMin11.FadeTo(1, 500, null);
                        ChartMin12.FadeTo(1, 500, null);
                        ChartMin13.FadeTo(1, 500, null);
                        await Chart3.FadeTo(1, 500, null);

                        if (AppService.PurchaseSate == AppService.PurchaseStates.Premium)
                        {
                            if (LabelIsVisibleBallAnimation.Text == "true")
                            {
                                LabelBall.IsVisible = true;
                            }

                            // Example: maxWidth 400 gives localWidth 368 and halfWidth 184, so the
                            // ball rises to (-184, -20) and lands at (-368, 0).
                            double localWidth = maxWidth - 32;

                            double halfWidth = localWidth / 2;
                            // Random.Next excludes its upper bound, so each duration is at least
                            // the minimum and below the maximum.
                            aniDuration = rnd.Next(minWaitBallAni, maxWaitBallAni);
                            waitDuration = rnd.Next(minWaitAni, maxWaitAni);

                            // Resetting rotation first makes every RotateTo start from the same
                            // angle instead of accumulating earlier turns.
                            LabelBall.Rotation = 0;

                            // The spin lasts twice aniDuration, matching the two awaited moves, so
                            // the ball makes six full turns while it travels.
                            LabelBall.RotateTo(-6 * 360, Convert.ToUInt32(aniDuration * 2), Easing.Linear);
                            await LabelBall.TranslateTo(-halfWidth, -20, Convert.ToUInt32(aniDuration), Easing.SinIn);
                            await LabelBall.TranslateTo(-(localWidth), 0, Convert.ToUInt32(aniDuration), Easing.SinOut);

                            await Task.Delay(waitDuration);


                            // und wieder nach rechts raus ohne sichtbarem relocate über view 
                            LabelBall.Rotation = 0;

                            // The return trip spins the other way and ends at translation (0, 0),
                            // the ball's starting point.
                            LabelBall.RotateTo(6 * 360, Convert.ToUInt32(aniDuration * 2), Easing.Linear);
                            await LabelBall.TranslateTo(-halfWidth, -20, Convert.ToUInt32(aniDuration), Easing.SinIn);
                            await LabelBall.TranslateTo(0, 0, Convert.ToUInt32(aniDuration), Easing.SinOut);
                            await Task.Delay(waitDuration);
                        }
                        else
                        {
                            // Outside the premium state only the opacity pulse repeats, and the
                            // ball stays hidden.
                            LabelBall.IsVisible = false;
                        }
                    }
                    else
                    {
                        LabelBall.IsVisible = false;
                        await Task.Delay(200);
                    }
                }
            }
        }

        private void SetFavoriteIcon()
        {
            // "True" and "true" both count; either way the source comes from FavoriteImageSource,
            // and only FavActive differs.
            if (FavoriteIsActive.Text == "True" || FavoriteIsActive.Text == "true")
            {
                FavActive = true;
                FavoriteIcon.Source = FavoriteImageSource.Text;
            }
            else
            {
                FavActive = false;
                FavoriteIcon.Source = FavoriteImageSource.Text;
            }

            // Delta stats take precedence over the 10-minute stats, and the default grid is the
            // fallback, so exactly one grid is shown.
            if (DeltaStatsActive.Text == "True" && HasStatsDelta.Text != "False")
            {
                DeltaStatsGrid.RotationX = 0;
                DeltaStatsGrid.IsVisible = true;
                DefaultStatsGrid.IsVisible = false;
                MinStatsGrid.IsVisible = false;

                DeltaBallIconInactive.IsVisible = false;
                DeltaBallIconActive.IsVisible = true;

                StatisticIcon.IsVisible = true;
                StatisticActiveIcon.IsVisible = false;
            }
            else if (MinStatsActive.Text == "True" && HasStats10.Text != "False")
            {
                MinStatsGrid.RotationX = 0;
                DeltaStatsGrid.IsVisible = false;
                DefaultStatsGrid.IsVisible = false;
                MinStatsGrid.IsVisible = true;
                //icon umschalten statistik icon ändern und wechsel zu ball
                StatisticIcon.IsVisible = false;
                StatisticActiveIcon.IsVisible = true;

                DeltaBallIconInactive.IsVisible = true;
                DeltaBallIconActive.IsVisible = false;
            }
            else
            {
                DefaultStatsGrid.RotationX = 0;
                DefaultStatsGrid.IsVisible = true;
                DeltaStatsGrid.IsVisible = false;
                MinStatsGrid.IsVisible = false;
                DeltaBallIconInactive.IsVisible = true;
                DeltaBallIconActive.IsVisible = false;

                StatisticIcon.IsVisible = true;
                StatisticActiveIcon.IsVisible = false;
            }

            // These checks run after the branch and override it, hiding a toggle even if the
            // branch just made it visible.
            if (HasStatsDelta.Text == "False")
            {
                DeltaBallIconInactive.IsVisible = false;
                DeltaBallIconActive.IsVisible = false;
            }

            if (HasStats10.Text == "False")
            {
                StatisticIcon.IsVisible = false;
                StatisticActiveIcon.IsVisible = false;
            }
        }


        async  private void StartAnimation()
        {
            
            var star = new RunningStar();
            // Alpha 0 makes the star color fully transparent.
            star.Star.Color = new SkiaSharp.SKColor(255, 255, 255, 0);


            Chart1.Chart = star;
            Chart2.Chart = star;
            Chart3.Chart = star;

            Chart11.Chart = star;
            ChartMin12.Chart = star;
            Chart13.Chart = star;

            ChartMin11.Chart = star;
            Chart12.Chart = star;
            ChartMin13.Chart = star;

            // Chart3.Chart is the same RunningStar instance the other eight views hold, so
            // resetting progress and awaiting AnimateAsync acts on that one shared chart.
            Chart3.Chart.AnimationProgress = 0;
            await Chart3.Chart.AnimateAsync(true);

        }
    }
}
