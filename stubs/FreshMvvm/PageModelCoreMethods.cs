// Stand-in for FreshMvvm's navigation from a page model: pushes and pops on the navigation stack
// of the model's page; a modal page gets its own navigation container.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public interface IPageModelCoreMethods
    {
        Task PushPageModel<T>(bool animate = true) where T : FreshBasePageModel;
        Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel;
        Task PopPageModel(bool modal = false, bool animate = true);
        Task PopToRoot(bool animate);
    }

    public class PageModelCoreMethods : IPageModelCoreMethods
    {
        readonly Page currentPage;

        public PageModelCoreMethods(Page currentPage)
        {
            this.currentPage = currentPage;
        }

        public Task PushPageModel<T>(bool animate = true) where T : FreshBasePageModel => PushPageModel<T>(null, false, animate);

        public async Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel
        {
            var page = FreshPageModelResolver.ResolvePageModel<T>(data);
            if (modal)
                await currentPage.Navigation.PushModalAsync(new NavigationPage(page), animate);
            else
                await currentPage.Navigation.PushAsync(page, animate);
        }

        public async Task PopPageModel(bool modal = false, bool animate = true)
        {
            if (modal)
                await currentPage.Navigation.PopModalAsync(animate);
            else
                await currentPage.Navigation.PopAsync(animate);
        }

        public Task PopToRoot(bool animate) => currentPage.Navigation.PopToRootAsync(animate);
    }
}
