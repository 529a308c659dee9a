/*
 * Shows the setup screen without a navigation bar and pulls the list headline upward as the page
 * scrolls, from a 50 top margin down to 35.
 */
using Xamarin.Forms;

namespace JallaVio
{
    public partial class SetupPage : ContentPage
    {
        public SetupPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void View_OnScrolling(object sender, ScrolledEventArgs e)
        {
            if (e.ScrollY <= 15)
            {
                // For example, a ScrollY of 10 gives a 40 margin, and 15 gives 35, which matches
                // the fixed value used past that point.
                ListViewHeadline.Margin = new Thickness(0.0d, 50.0d - e.ScrollY, 0.0d, 0.0d);
            }

            if (e.ScrollY > 15)
            {
                ListViewHeadline.Margin = new Thickness(0.0d, 35.0d, 0.0d, 0.0d);
            }
        }
    }
}
