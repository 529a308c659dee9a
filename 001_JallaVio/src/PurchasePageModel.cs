/*
 * Runs the subscription purchase page. On each appearance it asks the billing service for the
 * product info and fills the title, description, price and button texts. When the purchase state
 * is Premium, it also shows the expiry date, formatted in the culture of the app language.
 * PurchaseCommand calls PurchaseHandler, which buys the product, posts the result through
 * qc.PostCheckPurchase, and on success refreshes the login and pops the page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using JallaVio.Helper;
using JallaVio.Interfaces;
using JallaVio.Model.REST;
using JallaVio.Model.REST.Config;
using JallaVio.Model.REST.Purchase;
using JallaVio.Services;
using FreshMvvm;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using AlraRel.Models;
using EvteFen.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JallaVio
{
	public class PurchasePageModel : BasePageModel
	{
		public ICommand PurchaseCommand { private set; get; }
		string productTitle;
		string productText;
		string productButtonText;
		string productPrice;
		string productPageHeadline;
		string productPremiumDate;

		public override void Init(object initData)
		{
			base.Init(initData);
		}

		public string ProductTitle
		{
			get => productTitle;
			set
			{
				productTitle = value;
				RaisePropertyChanged(nameof(ProductTitle));
			}
		}
		public string ProductText
		{
			get => productText;
			set
			{
				productText = value;
				RaisePropertyChanged(nameof(ProductText));
			}
		}
		public string ProductButtonText
		{
			get => productButtonText;
			set
			{
				productButtonText = value;
				RaisePropertyChanged(nameof(ProductButtonText));
			}
		}
		public string ProductPrice
		{
			get => productPrice;
			set
			{
				productPrice = value;
				RaisePropertyChanged(nameof(ProductPrice));
			}
		}
		public string ProductPageHeadline
		{
			get => productPageHeadline;
			set
			{
				productPageHeadline = value;
				RaisePropertyChanged(nameof(ProductPageHeadline));
			}
		}

		private bool showProductPremiumDate { get; set; }
		public bool ShowProductPremiumDate
		{
			get => showProductPremiumDate;
			set
			{
				showProductPremiumDate = value;
				RaisePropertyChanged(nameof(ShowProductPremiumDate));
			}
		}

		public string ProductPremiumDate
		{
			get => productPremiumDate;
			set
			{
				productPremiumDate = value;
				RaisePropertyChanged(nameof(ProductPremiumDate));
			}
		}

		private readonly RestConfig restConfig = new RestConfig();

		public PurchasePageModel(IFavoritService favoritService, IBillingService billingService, IRESTService restService, ILastGoalStatsService lastGoalStatsService, IMinuteStatsService minuteStatsService, ILoginService loginService) : base(favoritService, billingService, restService, lastGoalStatsService, minuteStatsService)
		{
			this.loginService = loginService;
			ShowProductPremiumDate = false;
			PurchaseCommand = new Command(
				async () =>
				{
					await PurchaseHandler();
				});
		}

		private async Task PurchaseHandler()
		{
			// Save purchase event
			SendEventPurchase("Purchased");
			// The product id depends on the runtime platform. ViewIsAppearing repeats the same
			// choice, so both places must stay in step.
			string productId = "Apple_1x2LiveTip_month_period";
			if (Device.RuntimePlatform == "Android")
			{
				productId = "google_1x2livetip_month_period";
			}
			var purchase = await billingService.PurchaseItem(productId, "jojojo");
			// When PurchaseItem returns null, nothing further happens and the page stays open.
			if (purchase != null)
			{
				PurchaseRequestModel request = new PurchaseRequestModel()
				{
					Id = AppService.UserId,
					Purchase = purchase
				};
				CheckStatusModel lastNotificationResponse = await qc.PostCheckPurchase(request);
				// Success needs both Ok and the code "M09". Any other response shows its Message
				// in an alert and keeps the page open.
				if (lastNotificationResponse.Ok && lastNotificationResponse.Code == "M09")
				{
					// Do something after purchase
					await loginService.IsLoggedIn(true);
					await CoreMethods.PopPageModel(false, true);
				}
				else
				{
					await UserDialogs.Instance.AlertAsync(lastNotificationResponse.Message, TranslationTables.Translate("CodeMessageTitle"));
				}
			}
		}

		protected async override void ViewIsAppearing(object sender, System.EventArgs e)
		{
			base.ViewIsAppearing(sender, e);
			// Save screen view
			SendEventScreeView("PurchasePage");
			try
			{
				App.CurrentGamePage = App.CurrentPageForTemplateSelectorType.NotSet;
				App.InAppBillingMessage = "";
				// Show loading
				UserDialogs.Instance.ShowLoading("Loading...");
				PurchaseItemModel purchaseInfo = null;
				string sourceDescription = TranslationTables.Translate("ProductDescriptionText");
				string productId = "Apple_1x2LiveTip_month_period";
				if (Device.RuntimePlatform == "Android")
				{
					productId = "google_1x2livetip_month_period";
				}
				purchaseInfo = await billingService.GetPurchaseProVersionInfo(productId);
				if (purchaseInfo != null)
				{
					ProductTitle = TranslationTables.Translate("ProductHeadlineText");
					// The translated description contains the "[[PREMIUMPRICE]]" placeholder. It
					// is replaced with the localized price, or with " - " when no product info
					// came back.
					ProductText = sourceDescription.Replace("[[PREMIUMPRICE]]", purchaseInfo.LocalizedPrice);
					ProductPageHeadline = purchaseInfo.Name;
					ProductPrice = purchaseInfo.LocalizedPrice;
					ProductButtonText = TranslationTables.Translate("PurchaseMonthButtonText") + " - " + purchaseInfo.LocalizedPrice;
				}
				else
				{
					ProductTitle = TranslationTables.Translate("ProductHeadlineText");
					ProductText = sourceDescription.Replace("[[PREMIUMPRICE]]", " - ");
					ProductButtonText = TranslationTables.Translate("PurchaseMonthButtonText");
				}
                

				// Only the Premium state shows the expiry date. It is converted to local time and
				// formatted with the "F" full date/time pattern of the mapped culture.
				if (AppService.PurchaseSate == AppService.PurchaseStates.Premium)
				{
					ShowProductPremiumDate = true;
					System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo(getCultureFromAppLanguage());
					DateTime paymentDate = AppService.Purchase.PurchaseDateExpired;
					paymentDate = paymentDate.ToLocalTime();
					ProductPremiumDate = TranslationTables.Translate("ProductPremiumTimeText")+ "\n" + paymentDate.ToString("F", cultureInfo);
                }
                // Hide loading
                UserDialogs.Instance.HideLoading();
			}
			catch (Exception ex)
			{
				Task.Run(() => AnalyticsService.Report(ex));
			}
		}
		/// <summary>
		/// Maps App.Language to a culture name, with "en-US" for any language not listed. Each
		/// check is independent, and a language matches at most one of them.
		/// </summary>
		private static string getCultureFromAppLanguage()
		{
			var language = "en-US";
			if (App.Language == App.LanguageType.German)
			{
				language = "de-DE";
			}
			if (App.Language == App.LanguageType.Turkish)
			{
				language = "tr-TR";
			}
			if (App.Language == App.LanguageType.Chinese)
			{
				language = "zh-CN";
			}
			if (App.Language == App.LanguageType.Italian)
			{
				language = "it-IT";
			}

			if (App.Language == App.LanguageType.Serbian)
			{
				language = "sr-RS";
			}

			return language;
		}
	}
}
