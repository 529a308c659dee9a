/*
 * Code-behind of the timeline cell for the end of a match, defined in XAML.
 */
using Xamarin.Forms;

namespace JallaVio.DataTemplates.GameDetails.TimeLine
{
    public partial class EndGameCell : ViewCell
    {
        public EndGameCell()
        {
            InitializeComponent();
        }
    }
}
