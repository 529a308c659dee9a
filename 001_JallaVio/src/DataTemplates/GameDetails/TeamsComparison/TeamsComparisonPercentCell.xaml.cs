/*
 * Code-behind of the team comparison cell that shows percentages; everything else comes from the
 * XAML.
 */
using Xamarin.Forms;

namespace JallaVio.DataTemplates.GameDetails.TeamsComparison
{
    public partial class TeamsComparisonPercentCell : ViewCell
    {
        public TeamsComparisonPercentCell()
        {
            InitializeComponent();
        }
    }
}
