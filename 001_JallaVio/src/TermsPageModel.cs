/*
 * Exposes the terms URL from the REST configuration to the terms page and records a screen-view
 * event each time that page appears.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using JallaVio.Interfaces;
using JallaVio.Model;
using JallaVio.Model.REST.Config;
using JallaVio.Services;
using Xamarin.Essentials;

namespace JallaVio
{
    public class TermsPageModel : BasePageModel
    {
        private readonly RestConfig restConfig = new RestConfig();
        public ICommand WebviewNavigatedCommand { get; private set; }
        public ICommand WebviewNavigatingCommand { get; private set; }
        public string TermsUrl { get; private set; }

        public TermsPageModel(IFavoritService favoritService,
                              IBillingService billingService,
                              IRESTService restService,
                              ILastGoalStatsService lastGoalStatsService,
                              IMinuteStatsService minuteStatsService) : base(favoritService,
                                                                             billingService,
                                                                             restService,
                                                                             lastGoalStatsService,
                                                                             minuteStatsService)
        {
            // Read once at construction; TermsUrl raises no change notification, so bindings only
            // ever see this value.
            TermsUrl = restConfig.TermsUrl;
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            SendEventScreeView("TermsPage");
        }
    }
}
