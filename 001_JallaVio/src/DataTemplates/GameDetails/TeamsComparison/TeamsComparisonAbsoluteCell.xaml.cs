/*
 * Code-behind of the team comparison cell that shows absolute values; everything else comes from
 * the XAML.
 */
using Xamarin.Forms;

namespace JallaVio.DataTemplates.GameDetails.TeamsComparison
{
    public partial class TeamsComparisonAbsoluteCell : ViewCell
    {
        public TeamsComparisonAbsoluteCell()
        {
            InitializeComponent();
        }
    }
}
