/*
 * Hides the navigation bar and eases the headline up over the first 15 units scrolled.
 */
using JallaVio.Helper;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JallaVio
{
    public partial class ConfirmPasswordPage : ContentPage
    {
        public ConfirmPasswordPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void View_OnScrolling(object sender, ScrolledEventArgs e)
        {
            if (e.ScrollY <= 15)
            {
                ListViewHeadline.Margin = new Thickness(0, 50 - e.ScrollY, 0, 0);
            }
            if (e.ScrollY > 15)
            {
                // Past 15 the margin stays 35, the value the first branch reaches at exactly 15,
                // so the headline doesn't jump.
                ListViewHeadline.Margin = new Thickness(0, 35, 0, 0);
            }
        }

    }
}
