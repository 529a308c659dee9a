/*
 * Holds the data for the imprint screen. The constructor copies the imprint address from a new
 * RestConfig into ImprintUrl, and each time the page appears a screen_view event is sent.
 */
using System;
using System.Windows.Input;
using JallaVio.Interfaces;
using JallaVio.Model.REST.Config;
using FreshMvvm;
using Xamarin.Forms;

namespace JallaVio
{
    public class ImprintPageModel : FreshBasePageModel
    {
        public string Title { get; set; }

        ICommand webviewNavigatedCommand;
        public ICommand WebviewNavigatedCommand
        {
            get { return webviewNavigatedCommand; }
            private set { webviewNavigatedCommand = value; }
        }

        ICommand webviewNavigatingCommand;
        public ICommand WebviewNavigatingCommand
        {
            get { return webviewNavigatingCommand; }
            private set { webviewNavigatingCommand = value; }
        }

        string imprintUrl;
        public string ImprintUrl
        {
            get { return imprintUrl; }
            private set { imprintUrl = value; }
        }

        /// <summary>
        /// Read only in the constructor, to fill ImprintUrl.
        /// </summary>
        readonly RestConfig restConfig = new RestConfig();

        public ImprintPageModel()
        {
            ImprintUrl = restConfig.ImprintUrl;
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // The event tracker is resolved from DependencyService again on every appearance.
            DependencyService.Get<IEventTracker>().SendEvent("screen_view", "ScreenName", "ImprintPage");
        }
    }
}
