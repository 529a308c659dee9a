/*
 * Backs the privacy page. The constructor copies PrivacyUrl from a new RestConfig so the view can
 * bind to it, and every appearance sends a "PrivacyPage" screen-view event.
 */
using System;
using System.Windows.Input;
using JallaVio.Interfaces;
using JallaVio.Model.REST.Config;
using JallaVio.Services;
using Xamarin.Forms;

namespace JallaVio
{
	/// <summary>
	/// PrivacyPage model.
	/// </summary>
	public class PrivacyPageModel : BasePageModel
	{
		public ICommand WebviewNavigatedCommand { get; private set; }
		public ICommand WebviewNavigatingCommand { get; private set; }
		public string PrivacyUrl { get; private set; }
		private readonly RestConfig restConfig = new RestConfig();

		public PrivacyPageModel(IFavoritService favoritService, IBillingService billingService, IRESTService restService, ILastGoalStatsService lastGoalStatsService, IMinuteStatsService minuteStatsService) : base(favoritService, billingService, restService, lastGoalStatsService, minuteStatsService)
		{
			PrivacyUrl = restConfig.PrivacyUrl;
		}
		protected override void ViewIsAppearing(object sender, System.EventArgs e)
		{
			base.ViewIsAppearing(sender, e);
			// Save screen view
			SendEventScreeView("PrivacyPage");
		}
	}
}
