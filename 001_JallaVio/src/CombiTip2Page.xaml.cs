/*
 * Hides the navigation bar and moves the list headline up as the list scrolls, then holds it in
 * place.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JallaVio
{
    public partial class CombiTip2Page : ContentPage
    {
        public CombiTip2Page()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void MyListView_OnScrolling(object sender, ScrolledEventArgs e)
        {
            if (e.ScrollY <= 15)
            {
                // ScrollY 5 gives a 45 top margin; at 15 this reaches 35, the same value the next
                // branch keeps.
                ListViewHeadline.Margin = new Thickness(0, 50 - e.ScrollY, 0, 0);
            }
            if (e.ScrollY > 15)
            {
                ListViewHeadline.Margin = new Thickness(0, 35, 0, 0);
            }
        }

    }
}
