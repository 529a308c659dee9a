/*
 * Drives an animated progress bar whose inputs arrive as text in hidden labels. A 100 ms polling
 * loop, started from the constructor and again from OnParentSet, parses the full width, the width
 * per percent, the real width and the real percentage. Each tick it pulses the bar color, now and
 * then shows a jittered percentage near the real one, and bounces a spinning ball label while no
 * percentage is known. The loop and the ball share state through fields. The loop ends when the
 * parent goes away, the status label reads "3" or the halftime label reads "true".
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JallaVio.DataTemplates.GameOverview {
	public partial class BarView : ContentView {
		private int colorIndex;
		private int waitCounter;
		private double maxWidth;
		private bool runBallAni;
		
		/// <summary>
		/// Both palettes hold 12 entries and are indexed by the same colorIndex; colors100 is used
		/// once the real width has reached the full width.
		/// </summary>
		private List<string> colors100 = new List<string>() { "#d3ff99", "#c8ff80", "#bdff66", "#b2ff4d", "#a7ff33", "#9cff1a", "#8FFF00", "#9cff1a", "#a7ff33", "#b2ff4d", "#bdff66", "#c8ff80" };
		private List<string> colors = new List<string>() { "#b2ff4d", "#a7ff33", "#a7ff33", "#9cff1a", "#9cff1a", "#8FFF00", "#8FFF00", "#9cff1a", "#9cff1a", "#a7ff33", "#a7ff33", "#b2ff4d" };
		private Random rnd = new Random();

		public BarView() {
			InitializeComponent();
			StartAnimation();
		}

		/// <summary>
		/// Ball flight time per half-arc, in milliseconds; the Random upper bound is exclusive, so
		/// the value is 400 to 799.
		/// </summary>
		private int minWaitBallAni = 400;
		private int maxWaitBallAni = 800;
		
		/// <summary>
		/// Pause after each ball arc, in milliseconds, 700 to 1499.
		/// </summary>
		private int minWaitAni = 700;
		private int maxWaitAni = 1500;

		private async void BallAnimation() {
			int waitDuration = 0;
			int aniDuration = 0;
			while (true) {
				while (maxWidth > 0 && runBallAni) {
					LabelBall.IsVisible = true;
					
					double labelBallMax = maxWidth - 20;
					double halfLabelBallMax = labelBallMax / 2;
					
					aniDuration = rnd.Next(minWaitBallAni, maxWaitBallAni);
					waitDuration = rnd.Next(minWaitAni, maxWaitAni);

					LabelBall.Rotation = 0;
					LabelBall.RotateTo(-360 * 6, (uint)(aniDuration * 2), Easing.Linear);
					await LabelBall.TranslateTo(-halfLabelBallMax, -20, (uint)aniDuration, Easing.SinIn);
					await LabelBall.TranslateTo(-labelBallMax, 0, (uint)aniDuration, Easing.SinOut);
					await Task.Delay(waitDuration);

					LabelBall.Rotation = 0;
					LabelBall.RotateTo(360 * 6, (uint)(aniDuration * 2), Easing.Linear);
					await LabelBall.TranslateTo(-halfLabelBallMax, -20, (uint)aniDuration, Easing.SinIn);
					await LabelBall.TranslateTo(0, 0, (uint)aniDuration, Easing.SinOut);
					await Task.Delay(waitDuration);
				}
				LabelBall.IsVisible = false;
				await Task.Delay(200);
			}
		}

		/// <summary>
		/// runAni is cleared by OnParentSet to stop the loop; aniRunning keeps a second loop from
		/// starting while one is still running.
		/// </summary>
		private bool runAni = true;
		private bool aniRunning;

		// Leaving the parent ends the animation loop; a new parent starts it again.
		protected override void OnParentSet() {
			base.OnParentSet();
			runAni = Parent != null;
			// aniRunning stays true until the loop exits, so a view that is re-parented within one
			// tick just keeps its current loop.
			if (runAni && !aniRunning)
				StartAnimation();
		}

		private async void StartAnimation() {
			aniRunning = true;
			ColorTypeConverter converter = new ColorTypeConverter();
			maxWidth = 0;
			double widthPixel1 = 0;
			double widthPixelReal = 0;
			int percentageReal = 0;
			bool runLoop = true;
			
			// Ticks between jitter updates, 20 to 39; at 100 ms per tick that is about 2 to 4
			// seconds while the ball is not running.
			int waitCounterNext = rnd.Next(20, 40);
			int aniDuration = 0;
			int waitDuration = 0;

			while (runLoop) {
				await Task.Delay(100);
				// Once the view has left its parent the loop ends.
				if (!runAni)
					break;
				Color barColor = new Color();
				int diff = 0;
				double shownWidth = 0;
				int percentageShown = 0;

				// Parsed values persist across ticks: an empty label keeps the last number, and
				// non-numeric text throws from Parse.
				if (!string.IsNullOrWhiteSpace(LabelPixel100.Text))
					maxWidth = double.Parse(LabelPixel100.Text);
				if (!string.IsNullOrWhiteSpace(LabelPixel1.Text) && !string.IsNullOrWhiteSpace(LabelPixelReal.Text)
					&& !string.IsNullOrWhiteSpace(LabelPercendReal.Text)) {
					widthPixel1 = double.Parse(LabelPixel1.Text);
					widthPixelReal = double.Parse(LabelPixelReal.Text);
					percentageReal = int.Parse(LabelPercendReal.Text);
				}

				// With no real percentage yet and a status other than "3", the analyse text
				// replaces the percent label and the ball is switched on.
				if (percentageReal <= 0 && !string.IsNullOrWhiteSpace(LabelGameStatus.Text) && LabelGameStatus.Text != "3") {
					LabelPercend.Text = LabelAnalyse.Text;
					LabelPercend.FontSize = LabelAnalyse.FontSize;
					LabelPercend.TextColor = LabelAnalyse.TextColor;
					LabelPercend.HorizontalOptions = LayoutOptions.CenterAndExpand;
					runBallAni = true;
				}

				// colorIndex is advanced before use, so the first tick shows entry 1; after entry
				// 11 it wraps to 0.
				colorIndex++;
				waitCounter++;

				if (colorIndex >= colors.Count) {
					colorIndex = 0;
				}

				if (maxWidth > widthPixelReal)
					barColor = (Color)converter.ConvertFromInvariantString(colors[colorIndex]);
				else {
					barColor = (Color)converter.ConvertFromInvariantString(colors100[colorIndex]);
				}
					

				if (waitCounter >= waitCounterNext) {
					// diff is -7 to 5, because the upper bound is exclusive.
					diff = rnd.Next(-7, 6);
					waitCounter = 0;
					waitCounterNext = rnd.Next(20, 40);

					// Jitter applies only while the real width is partial and a percentage is
					// known. Example: real 40 %, 3 px per percent and 120 px real width with diff
					// -7 give 120 - 21 = 99 px and 33 %.
					if (widthPixelReal > 0 && maxWidth > 0 && widthPixelReal > 0
						&& widthPixelReal < maxWidth && percentageReal > 0) {
						runBallAni = false; 
						// Shown values are capped below 100: real 97 % with diff 4 would give 101,
						// so 99 times the per-percent width and 99 % are used instead.
						if ((percentageReal + diff) >= 100) {
							shownWidth = widthPixel1 * 99;
							percentageShown = 99;
						} else {
							shownWidth = widthPixelReal + widthPixel1 * diff;
							percentageShown = percentageReal + diff;
						}

						// A width at or past the full width falls back to the full width with the
						// real percentage.
						if (shownWidth >= maxWidth) {
							shownWidth = maxWidth;
							percentageShown = percentageReal;
						}
						// A jitter that would take the value to zero or below shows the real one.
						if (percentageShown <= 0) {
							shownWidth = widthPixelReal;
							percentageShown = percentageReal;
						}

						boxView.WidthRequest = double.Parse(shownWidth.ToString());
						LabelPercend.Text = percentageShown.ToString("00") + " %";
						LabelPercend.FontSize = LabelPercendStats.FontSize;
						LabelPercend.TextColor = LabelPercendStats.TextColor;
					} else {
						// Outside jitter the bar shows the real width. The label shows the real
						// percentage or, when none is known, the analyse text with the ball
						// running.
						boxView.WidthRequest = double.Parse(widthPixelReal.ToString());
						if (percentageReal > 0) {
							LabelPercend.Text = percentageReal.ToString("00") + " %";
							LabelPercend.FontSize = LabelPercendStats.FontSize;
							LabelPercend.TextColor = LabelPercendStats.TextColor;
                            runBallAni = false;
                        } else {
							LabelPercend.Text = LabelAnalyse.Text;
							LabelPercend.FontSize = LabelAnalyse.FontSize;
							LabelPercend.TextColor = LabelAnalyse.TextColor;
							LabelPercend.HorizontalOptions = LayoutOptions.CenterAndExpand;
							runBallAni = true;
						}

                    }
                }

				boxView.Color = barColor;
				
				boxViewImageLeft.BackgroundColor = barColor;
				boxViewImageRight.BackgroundColor = barColor;
				
				// Status "3" sets both side images to the strongest green and shows the real
				// percentage or nothing. The loop then ends after this tick.
				if(!string.IsNullOrWhiteSpace(LabelGameStatus.Text) && LabelGameStatus.Text == "3") {
					boxViewImageLeft.BackgroundColor = (Color)converter.ConvertFromInvariantString("#8FFF00");
					boxViewImageRight.BackgroundColor = (Color)converter.ConvertFromInvariantString("#8FFF00");
					runLoop = false;
					runBallAni = false;
					LabelPercend.FontSize = LabelPercendStats.FontSize;
					LabelPercend.TextColor = LabelPercendStats.TextColor;
					if (percentageReal > 0) {
						LabelPercend.Text = percentageReal.ToString("00") + " %";
					} else {
						LabelPercend.Text = "";
					}
				} 
				// Halftime also ends the loop after this tick, but leaves the label as it is.
				if(LabelisHalftime.Text == "true") {
					runLoop = false;
					runBallAni = false;
				}
				
				// The ball travels maxWidth minus 20 to the left and back, rising 20 units at
				// mid-arc. Rotation is started without await, so it spins through both
				// translations, which together take twice aniDuration. While the ball runs, a tick
				// lasts several seconds and the color pulse slows accordingly.
				if (maxWidth > 0 && runBallAni) {
					LabelBall.IsVisible = true;
					
					double labelBallMax = maxWidth - 20;
					double halfLabelBallMax = labelBallMax / 2;
					
					aniDuration = rnd.Next(minWaitBallAni, maxWaitBallAni);
					waitDuration = rnd.Next(minWaitAni, maxWaitAni);

					LabelBall.Rotation = 0;
					LabelBall.RotateTo(-360 * 6, (uint)(aniDuration * 2), Easing.Linear);
					await LabelBall.TranslateTo(-halfLabelBallMax, -20, (uint)aniDuration, Easing.SinIn);
					await LabelBall.TranslateTo(-labelBallMax, 0, (uint)aniDuration, Easing.SinOut);
					await Task.Delay(waitDuration);

					LabelBall.Rotation = 0;
					LabelBall.RotateTo(360 * 6, (uint)(aniDuration * 2), Easing.Linear);
					await LabelBall.TranslateTo(-halfLabelBallMax, -20, (uint)aniDuration, Easing.SinIn);
					await LabelBall.TranslateTo(0, 0, (uint)aniDuration, Easing.SinOut);
					await Task.Delay(waitDuration);
				} else {
					LabelBall.IsVisible = false;
					await Task.Delay(200);
				}
			}
			// Cleared only after the loop exits, which lets OnParentSet start a new loop.
			aniRunning = false;
		}
	}
}
