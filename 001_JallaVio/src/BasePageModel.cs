using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using EvteFen.Services.Interfaces;
using FreshMvvm;
using JallaVio.Interfaces;
using JallaVio.Model.REST;
using JallaVio.Services;
using Xamarin.Forms;

namespace JallaVio
{
    /// <summary>
    /// Base of the app's page models: the services they share, the game list, analytics events
    /// and the commands the game cells call through GameItem.Base.
    /// </summary>
    public class BasePageModel : FreshBasePageModel
    {
        protected IFavoritService favoritService;
        protected IBillingService billingService;
        protected IRESTService qc;
        protected ILastGoalStatsService lastGoalStatsService;
        protected IMinuteStatsService minuteStatsService;
        protected ILoginService loginService;
        protected IPropertiesService propertiesService;

        public BasePageModel()
        {
        }

        public BasePageModel(IFavoritService favoritService, IBillingService billingService, IRESTService restService,
            ILastGoalStatsService lastGoalStatsService, IMinuteStatsService minuteStatsService)
        {
            this.favoritService = favoritService;
            this.billingService = billingService;
            qc = restService;
            this.lastGoalStatsService = lastGoalStatsService;
            this.minuteStatsService = minuteStatsService;
        }

        List<GameItem> items;
        public List<GameItem> Items
        {
            get => items;
            set
            {
                items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        List<string> filtered;
        public List<string> Filtered
        {
            get => filtered;
            set
            {
                filtered = value;
                RaisePropertyChanged(nameof(Filtered));
            }
        }

        // Game detail state
        public string matchID { get; set; }
        public GameItem LiveGameItemParam { get; set; }
        public string FavoritParam { get; set; }
        public string FavoritId { get; set; }

        protected virtual void SetItems(List<GameItem> items)
        {
            Items = items;
        }

        protected virtual Task LoadGamesList() => Task.CompletedTask;

        protected virtual Task LoadFilteredGamesList(string selectedItem) => Task.CompletedTask;

        public Task<bool> CheckPurchaseStatus(string productId, string payload) => billingService.CheckPurchaseStatus(productId, payload);

        public void SendEvent(string eventId, string paramName, string value)
        {
            DependencyService.Get<IEventTracker>()?.SendEvent(eventId, paramName, value);
        }

        public void SendEventScreeView(string screenName) => SendEvent("screen_view", "ScreenName", screenName);

        public void SendEventPurchase(string value) => SendEvent("purchase", "Purchase", value);

        public void SendEventSubscriptionState(string value) => SendEvent("subscription_state", "State", value);

        public ICommand GameSelected => new Command<GameItem>(async item =>
            await CoreMethods.PushPageModel<GameDetailPageModel>(item, false, true));

        public ICommand PurchasePageCommand => new Command(async () =>
            await CoreMethods.PushPageModel<PurchasePageModel>(null, false, true));

        public ICommand InfoScreenCommand => new Command(async () =>
            await CoreMethods.PushPageModel<InfoPageModel>(null, false, true));

        /// <summary>
        /// Shows or hides the last-goal panel of a game; the minute panel of that game closes when
        /// it opens.
        /// </summary>
        public ICommand DeltaStatsCommand => new Command<GameItem>(async item =>
        {
            if (lastGoalStatsService.Toggle(item.Id))
                minuteStatsService.Delete(item.Id);
            await LoadGamesList();
        });

        /// <summary>
        /// Shows or hides the minute panel of a game, or switches it to the chosen minutes; the
        /// last-goal panel of that game closes when it opens.
        /// </summary>
        public ICommand MinuteStatsCommand => new Command<GameItem>(async item =>
        {
            if (item.IsChangeMin)
                minuteStatsService.Update(item.Id, item.MinStatsActiveMin);
            else if (minuteStatsService.Toggle(item.Id))
                lastGoalStatsService.Delete(item.Id);
            await LoadGamesList();
        });

        /// <summary>
        /// Adds the game to the favourites, or removes it (or its combination) when the cell marks
        /// it as a favourite already.
        /// </summary>
        public ICommand ContextMenuClickCommand => new Command<GameItem>(async item =>
        {
            if (item.IsFavoritViewModel)
            {
                if (item.CombiTipId >= 0)
                    favoritService.DelCombiGames(item.CombiTipId);
                else
                    favoritService.DelSingleGame(item.Id);
                favoritService.showDelDialog();
            }
            else
            {
                favoritService.AddSingleGame(item.Id, item);
                favoritService.showAddDialog();
            }
            await LoadGamesList();
        });
    }
}
