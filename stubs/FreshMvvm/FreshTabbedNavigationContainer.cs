// Stand-in for FreshMvvm's tab container: each tab is a page model's page in its own navigation
// stack, titled with the tab title.
using Xamarin.Forms;

namespace FreshMvvm
{
    public class FreshTabbedNavigationContainer : TabbedPage
    {
        public virtual Page AddTab<T>(string title, string icon, object data = null) where T : FreshBasePageModel
        {
            var page = FreshPageModelResolver.ResolvePageModel<T>(data);
            var container = new NavigationPage(page) { Title = title };
            if (!string.IsNullOrWhiteSpace(icon))
                container.IconImageSource = icon;
            Children.Add(container);
            return container;
        }
    }
}
