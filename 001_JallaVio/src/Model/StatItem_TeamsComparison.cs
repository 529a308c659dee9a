/*
 * One row comparing home and away values for a stat. The values are strings, with bar percentage,
 * visibility, colors and layout beside them, and StatType uses App.StatTeamsComparisonType.
 */
using System;
using Xamarin.Forms;

namespace JallaVio.Model
{
    public class StatItem_TeamsComparison
    {
        public String Key { get; set; }
        public String HomeValue { get; set; }
        public String AwayValue { get; set; }

        public App.StatTeamsComparisonType StatType { get; set; }

        public double PercentageValueHome { get; set; }

        public bool BarShowHome { get; set; }
        public bool BarShowAway { get; set; }

        public string BarAwayColorValue { get; set; }
        public string BarHomeColorValue { get; set; }

        /// <summary>
        /// The screen width is stored on each row rather than read here.
        /// </summary>
        public double MaxScreenWidth { get; set; }

        public LayoutOptions BarHorizontalOptions { get; set; }
    }
}
