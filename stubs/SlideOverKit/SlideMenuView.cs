// Stand-in for SlideOverKit: the slide-in menu view with the settings the app gives it. The page
// that holds it shows and hides it.
using Xamarin.Forms;

namespace SlideOverKit
{
    public enum MenuOrientation { LeftToRight, RightToLeft, TopToBottom, BottomToTop }

    public class SlideMenuView : ContentView
    {
        public bool IsFullScreen { get; set; }
        public MenuOrientation MenuOrientations { get; set; }
        public Color BackgroundViewColor { get; set; }
    }
}
