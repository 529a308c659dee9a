/*
 * Code-behind of the timeline cell for a single match event, defined in XAML.
 */
using Xamarin.Forms;

namespace JallaVio.DataTemplates.GameDetails.TimeLine
{
    public partial class EventCell : ViewCell
    {
        public EventCell()
        {
            InitializeComponent();
        }
    }
}
