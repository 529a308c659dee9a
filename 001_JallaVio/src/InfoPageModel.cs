using System;
using JallaVio.Model.REST;
using Xamarin.Forms;

namespace JallaVio
{
    public class InfoPageModel : BasePageModel
    {
        public InfoPageModel()
        {
        }

        /// <summary>
        /// Skip and done leave the info pages; they were pushed onto the navigation stack.
        /// </summary>
        public Command CloseCommand => new Command(async () => await CoreMethods.PopPageModel());

        /// <summary>
        /// Records a screen view for analytics every time the info page appears.
        /// </summary>
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            SendEventScreeView("InfoPage");
        }
    }
}
