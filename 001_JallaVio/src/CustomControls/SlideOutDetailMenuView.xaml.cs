/*
 * A slide-up menu sized to the app's screen whose buttons act only by broadcasting MessagingCenter
 * messages from Application.Current: "ScrollTo" with a section key string, or "CloseSlideOutMenu".
 * Receivers must subscribe with the same message name, sender type and argument type to get them.
 */
using Xamarin.Forms;
using SlideOverKit;

namespace JallaVio.CustomControls
{
    public partial class SlideOutDetailMenuView : SlideMenuView
    {
        public SlideOutDetailMenuView()
        {
            InitializeComponent();

            this.IsFullScreen = false;
            this.WidthRequest = App.ScreenWidth;
            this.HeightRequest = App.ScreenHeight;
            this.MenuOrientations = MenuOrientation.BottomToTop;
            this.BackgroundColor = Color.FromRgb(98, 109, 128);
            this.BackgroundViewColor = Color.Transparent;
        }

        void Handle_Clicked_Timline(object sender, System.EventArgs e)
        {
            // Each handler sends a fixed key, which the receiver must match exactly.
            MessagingCenter.Send(Application.Current, "ScrollTo", "TIMELINE");
        }

        void Handle_Clicked_TeamComparison(object sender, System.EventArgs e)
        {
            MessagingCenter.Send(Application.Current, "ScrollTo", "TEAMCOMPARISON");
        }

        void Handle_Clicked_Lineup(object sender, System.EventArgs e)
        {
            MessagingCenter.Send(Application.Current, "ScrollTo", "LINEUP");
        }

        void Handle_Clicked_Table(object sender, System.EventArgs e)
        {
            MessagingCenter.Send(Application.Current, "ScrollTo", "TABLE");
        }

        void Handle_Clicked_Close(object sender, System.EventArgs e)
        {
            // The value 0 carries no meaning, but it makes the argument type int, so subscribers
            // must expect an int.
            MessagingCenter.Send(Application.Current, "CloseSlideOutMenu", 0);
        }

    }
}
