/*
 * Code-behind of the timeline cell marking half time, defined in XAML.
 */
using Xamarin.Forms;

namespace JallaVio.DataTemplates.GameDetails.TimeLine
{
    public partial class HalfTimeCell : ViewCell
    {
        public HalfTimeCell()
        {
            InitializeComponent();
        }
    }
}
