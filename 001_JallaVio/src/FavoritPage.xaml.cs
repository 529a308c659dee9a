/*
 * Hides the navigation bar and narrows the headline's top margin from 50 to 35 as the list
 * scrolls.
 */
using JallaVio.Helper;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JallaVio
{
    public partial class FavoritPage : ContentPage
    {
        public FavoritPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void MyListView_OnScrolling(object sender, ScrolledEventArgs e)
        {
            if (e.ScrollY <= 15)
            {
                // The margin is 50 minus the scroll offset, so ScrollY 12 gives a top margin of
                // 38.
                ListViewHeadline.Margin = new Thickness(0, 50 - e.ScrollY, 0, 0);
            }
            if (e.ScrollY > 15)
            {
                ListViewHeadline.Margin = new Thickness(0, 35, 0, 0);
            }
        }

    }

}
