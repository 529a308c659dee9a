/*
 * Hides the navigation bar and ties the headline's top margin to the scroll position, stopping at
 * 35.
 */
using JallaVio.Helper;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JallaVio
{
    public partial class ForgotPasswordPage : ContentPage
    {
        public ForgotPasswordPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void View_OnScrolling(object sender, ScrolledEventArgs e)
        {
            // While ScrollY is 15 or less the margin tracks scrolling, so ScrollY 3 gives 47.
            if (e.ScrollY <= 15)
            {
                ListViewHeadline.Margin = new Thickness(0, 50 - e.ScrollY, 0, 0);
            }
            if (e.ScrollY > 15)
            {
                ListViewHeadline.Margin = new Thickness(0, 35, 0, 0);
            }
        }

    }
}
