/*
 * Code-behind of the lineup's player cell; its layout and bindings come from the XAML.
 */
using Xamarin.Forms;

namespace JallaVio.DataTemplates.GameDetails.Lineup
{
    public partial class HomeAwayPlayerCell : ViewCell
    {
        public HomeAwayPlayerCell()
        {
            InitializeComponent();
        }
    }
}
