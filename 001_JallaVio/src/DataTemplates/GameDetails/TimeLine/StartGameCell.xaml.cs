/*
 * Code-behind of the timeline cell for the kick-off, defined in XAML.
 */
using Xamarin.Forms;

namespace JallaVio.DataTemplates.GameDetails.TimeLine
{
    public partial class StartGameCell : ViewCell
    {
        public StartGameCell()
        {
            InitializeComponent();
        }
    }
}
