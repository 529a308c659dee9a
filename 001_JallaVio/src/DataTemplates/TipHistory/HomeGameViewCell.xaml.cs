/*
 * Game list cell whose click handler hands the tapped Grid's bound GameItem to its Base's
 * GameSelected command.
 */
using System;
using JallaVio.Model.REST;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JallaVio.DataTemplates.TipHistory
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomeGameViewCell : ViewCell
	{
		public void DetailPageClick(object sender, EventArgs e)
		{
			var item = (sender as Grid).BindingContext as GameItem;
			if (item != null)
			{
				// Skipped when Base is null; the item itself is the command parameter.
				item.Base?.GameSelected.Execute(item);
			}
		}

		public HomeGameViewCell()
		{
			InitializeComponent();
		}
	}
}
