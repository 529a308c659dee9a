/*
 * Loads the settings screen's XAML layout; the page adds no further logic.
 */
using Xamarin.Forms;

namespace JallaVio
{
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();
        }
    }
}
