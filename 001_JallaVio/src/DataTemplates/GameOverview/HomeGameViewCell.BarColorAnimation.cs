/*
 * Every 100 ms, this recolors a box view with a color string picked by one shared index and
 * converted through ColorTypeConverter. Label texts drive the choice: "orange" or "red" select
 * fixed lists, and otherwise the pixel-width labels decide between bar and background colors.
 */
using JallaVio.Interfaces;
using JallaVio.Services;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JallaVio.DataTemplates.GameOverview
{
  public partial class HomeGameViewCell : ViewCell
  {

    public async void AnimationHomePoint()
    {
      ColorTypeConverter converter = new ColorTypeConverter();
      this.maxWidth = 0;
      double currentWidth = 0;
      // These dark lists are swapped for the light ones once the theme reads "Light", taking
      // effect on the next tick.
      List<String> backgroundColors = colors100;//Back
      List<String> barColors = colors;//Balken
      while (true)
      {
        await System.Threading.Tasks.Task.Delay(100);
        Xamarin.Forms.Color nextColor;
        if (CellBalkenColorText.Text == "orange")
        {
          nextColor = (Xamarin.Forms.Color)converter.ConvertFromInvariantString(this.colors54[this.colorIndex]);
        }
        else if (CellBalkenColorText.Text == "red")
        {
          nextColor = (Xamarin.Forms.Color)converter.ConvertFromInvariantString(this.colors79[this.colorIndex]);
        }
        else
        {
          // Example: currentWidth 40 and maxWidth 120 give a bar color, while 120 or more gives
          // the background color.
          if (currentWidth < this.maxWidth) nextColor = (Xamarin.Forms.Color)converter.ConvertFromInvariantString(barColors[this.colorIndex]);
          else nextColor = (Xamarin.Forms.Color)converter.ConvertFromInvariantString(backgroundColors[this.colorIndex]);
        }
        this.boxView.Color = nextColor;
        // During halftime, with an empty status or with status "3", the widths, lists and index
        // stay as they were.
        if (LabelisHalftime.Text == "true" || string.IsNullOrWhiteSpace(LabelGameStatus.Text) || LabelGameStatus.Text == "3") continue;
        // Double.Parse throws on text that is not a number, and in an async void method that
        // exception goes to no caller.
        if (!string.IsNullOrWhiteSpace(LabelPixel100.Text)) this.maxWidth = Double.Parse(LabelPixel100.Text);
        if (!string.IsNullOrWhiteSpace(LabelPixel1.Text) && !string.IsNullOrWhiteSpace(LabelPixelReal.Text) && !string.IsNullOrWhiteSpace(LabelPercendReal.Text)) currentWidth = Double.Parse(LabelPixelReal.Text);

        if (AppService.SelectedThemeString == "Light")
        {
          backgroundColors = colors100Light;
          barColors = colorsLight;
        }
        // The index is compared only against the count of colors, yet it also indexes the other
        // lists.
        if (this.colorIndex >= this.colors.Count)
        {
          this.colorIndex = 0;
        }
      }
    }

  }
}
