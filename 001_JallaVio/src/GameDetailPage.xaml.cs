/*
 * The detail page runs without a navigation bar. Its section buttons and its slide-out menu are
 * driven by MessagingCenter messages sent with the Application as sender. The three subscriptions
 * exist only while the page is shown: they are added in OnAppearing and removed in OnDisappearing.
 * A ScrollTo message closes the menu first and then animates the scroll view to the top of the
 * named section.
 */
using Xamarin.Forms;

namespace JallaVio
{
    public partial class GameDetailPage : ContentPage
    {
        public GameDetailPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// The section buttons, and those of the slide-out menu, scroll to their section; the
        /// menu opens and closes by message.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This depends on the matching unsubscribe in OnDisappearing; without it, messages
            // would still reach the page after it has been hidden.
            MessagingCenter.Subscribe<Application, string>(this, "ScrollTo", async (sender, section) =>
            {
                SlideMenu.IsVisible = false;
                await DetailScrollView.ScrollToAsync(Section(section), ScrollToPosition.Start, true);
            });
            // The int payload of both menu messages is ignored; only the message name matters.
            MessagingCenter.Subscribe<Application, int>(this, "ShowSlideOutMenu", (sender, value) => SlideMenu.IsVisible = true);
            MessagingCenter.Subscribe<Application, int>(this, "CloseSlideOutMenu", (sender, value) => SlideMenu.IsVisible = false);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<Application, string>(this, "ScrollTo");
            MessagingCenter.Unsubscribe<Application, int>(this, "ShowSlideOutMenu");
            MessagingCenter.Unsubscribe<Application, int>(this, "CloseSlideOutMenu");
        }

        Element Section(string section)
        {
            // A name that is unknown or null falls through to the default, the table section.
            switch (section)
            {
                case "TIMELINE": return TimelineSection;
                case "TEAMCOMPARISON": return TeamComparisonSection;
                case "LINEUP": return LineupSection;
                default: return TableSection;
            }
        }
    }
}
