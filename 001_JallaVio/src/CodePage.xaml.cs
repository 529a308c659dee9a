/*
 * Hides the navigation bar and shifts the list headline upward while the user scrolls the page.
 */
using JallaVio.Helper;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JallaVio
{
    public partial class CodePage : ContentPage
    {
        public CodePage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void View_OnScrolling(object sender, ScrolledEventArgs e)
        {
            if (e.ScrollY <= 15)
            {
                // The top margin is 50 minus the scroll offset, so ScrollY 10 gives 40; at 15 it
                // meets the fixed 35.
                ListViewHeadline.Margin = new Thickness(0, 50 - e.ScrollY, 0, 0);
            }
            if (e.ScrollY > 15)
            {
                ListViewHeadline.Margin = new Thickness(0, 35, 0, 0);
            }
        }

    }
}
