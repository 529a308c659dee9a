/*
 * Declares store billing operations for a pro version keyed by product id: checking earlier
 * purchases, buying, restoring and reading product info.
 */
using System.Threading.Tasks;
using JallaVio.Model.REST;
using JallaVio.Model.REST.Purchase;

namespace JallaVio.Services
{
    /// <summary>
    /// Interface for Play/AppStore Purchase Billing
    /// </summary>
    public interface IBillingService
    {
        Task<bool> WasProVersionPurchased(string productId, string payload);

        Task<bool> CheckPurchaseStatus(string productId, string payload);

        Task<bool> PurchaseProVersion(string productId, string payload);

        Task<PurchaseItemModel> GetPurchaseProVersionInfo(string productId);

        Task<bool> RestorePurchasedItem(string productId);

        /// <summary>
        /// Unlike PurchaseProVersion, which reports only a bool, this returns a PurchaseModel.
        /// </summary>
        Task<PurchaseModel> PurchaseItem(string productId, string payload);
    }
}
