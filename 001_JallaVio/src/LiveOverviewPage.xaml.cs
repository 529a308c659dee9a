/*
 * A Xamarin.Forms page with its navigation bar hidden that slides its list headline up as the list
 * scrolls.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JallaVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveOverviewPage : ContentPage
    {
        public LiveOverviewPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }
        void BackButton_Clicked(object sender, EventArgs e)
        {

        }
        void MyListView_OnScrolling(object sender, ScrolledEventArgs e)
        {
            // The top margin is 50 minus the scroll offset, so 0 gives 50 and 15 gives 35; a
            // negative offset gives more than 50, e.g. -10 gives 60.
            if(e.ScrollY <= 15)
            {
                ListViewHeadline.Margin = new Thickness(0, 50 - e.ScrollY,0,0);
            }
            // Past 15 the margin stays at 35, the value the slide ends on, so the headline does
            // not jump.
            if (e.ScrollY > 15)
            {
                ListViewHeadline.Margin = new Thickness(0, 35, 0, 0);
            }
        }

        void LiveGameListView_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
        }

        void LiveGameListView_ItemSelected_1(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
        }
    }
}
