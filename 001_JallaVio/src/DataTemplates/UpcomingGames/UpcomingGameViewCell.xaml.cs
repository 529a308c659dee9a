/*
 * Defines a Xamarin.Forms list cell whose layout comes from its paired, compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JallaVio.DataTemplates.UpcomingGames
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpcomingGameViewCell : ViewCell
    {
        public UpcomingGameViewCell()
        {
            // Builds the cell's views from that XAML; without this call the cell stays empty.
            InitializeComponent();
        }
    }
}
