/*
 * Sets up a registration page without a navigation bar, whose headline moves up as the user
 * scrolls.
 */
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JallaVio
{
    public partial class RegisterPage : ContentPage
    {
    

        public RegisterPage()
        {
            InitializeComponent ();
             
            NavigationPage.SetHasNavigationBar(this, false);
        }
        private void View_OnScrolling(object sender, ScrolledEventArgs e)
        {
            // The top margin drops one unit per unit scrolled, so a ScrollY of 10 gives 40; both
            // branches yield 35 at 15, so the headline doesn't jump.
            if (e.ScrollY <= 15)
            {
                this.ListViewHeadline.Margin = new Thickness(0, 50 - e.ScrollY, 0, 0);
                
            }
            if (e.ScrollY > 15)
            {
                this.ListViewHeadline.Margin = new Thickness(0, 35, 0, 0);
            }
        }
    }
}
