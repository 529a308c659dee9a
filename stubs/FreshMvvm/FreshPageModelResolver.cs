// Stand-in for FreshMvvm's page resolution: XPageModel is shown by XPage of the same assembly and
// namespace; Init runs before the page gets its binding context.
using System;
using Xamarin.Forms;

namespace FreshMvvm
{
    public static class FreshPageModelResolver
    {
        public static Page ResolvePageModel<T>(object initData) where T : FreshBasePageModel
        {
            var pageModel = FreshIOC.Container.Resolve<T>();
            return ResolvePageModel(initData, pageModel);
        }

        public static Page ResolvePageModel(object initData, FreshBasePageModel pageModel)
        {
            var modelType = pageModel.GetType();
            var pageName = modelType.FullName.Replace("PageModel", "Page");
            var pageType = modelType.Assembly.GetType(pageName)
                ?? throw new InvalidOperationException("No page " + pageName + " for " + modelType.FullName);
            var page = (Page)FreshIOC.Container.Resolve(pageType);

            pageModel.WireEvents(page);
            pageModel.CurrentPage = page;
            pageModel.CoreMethods = new PageModelCoreMethods(page);
            pageModel.Init(initData);
            page.BindingContext = pageModel;
            return page;
        }

        public static FreshBasePageModel GetModel(this Page page) => page.BindingContext as FreshBasePageModel;
    }
}
