/*
 * A page that hides its navigation bar and moves a headline up as its list scrolls: the headline's
 * top margin shrinks from 50 toward 35, then stays at 35.
 */
using JallaVio.DataTemplates.TipHistory;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Xamarin.Forms.Xaml;

namespace JallaVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryOverviewPage : ContentPage
    {
        public HistoryOverviewPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        void MyListView_OnScrolling(object sender, ScrolledEventArgs e)
        {
            // At 10 the margin is 40, and at 15 it is 35, which equals the fixed value below, so
            // the headline does not jump at the boundary.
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
