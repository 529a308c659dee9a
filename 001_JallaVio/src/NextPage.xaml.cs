/*
 * Slides a button view and a list headline upward with the list's scroll offset, then pins each at
 * a fixed top margin.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JallaVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NextPage : ContentPage
    {
        public NextPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// At ScrollY 75 the button's margin reaches 195 - 75 = 120, matching its pinned value, so
        /// it stops without a jump.
        /// </summary>
        void MyListView_OnScrolling(System.Object sender, ScrolledEventArgs e)
        {
            if (e.ScrollY <= 75)
            {
                UpcomingButtonView.Margin = new Thickness(0, 195 - e.ScrollY, 0, 0);
            }

            if (e.ScrollY > 75)
            {
                UpcomingButtonView.Margin = new Thickness(0, 120, 0, 0);
            }

            if (e.ScrollY <= 70)
            {
                ListViewHeadline.Margin = new Thickness(0, 50 - e.ScrollY, 0, 0);
            }

            // Checked after the earlier branch, so past ScrollY 15 the headline stays at 35, where
            // 50 - 15 left it.
            if (e.ScrollY > 15)
            {
                ListViewHeadline.Margin = new Thickness(0, 35, 0, 0);
            }
        }
    }
}
