// Stand-in for the store (Plugin.InAppBilling). It answers unpaid: the account owns nothing and
// every purchase fails with a store error. Only a test may put a purchase into it (AddPurchase).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType { InAppPurchase, Subscription }

    public enum PurchaseState { Purchased, Canceled, Refunded, Purchasing, Failed, Restored, Deferred, FreeTrial, PaymentPending, Unknown }

    public enum ConsumptionState { NoYetConsumed, Consumed }

    public enum PurchaseError
    {
        BillingUnavailable, DeveloperError, ItemUnavailable, GeneralError, UserCancelled, AppStoreUnavailable,
        PaymentNotAllowed, PaymentInvalid, InvalidProduct, ProductRequestFailed, RestoreFailed, ServiceUnavailable,
        AlreadyOwned, NotOwned, FeatureNotSupported, ServiceDisconnected, ServiceTimeout, AppleTermsConditionsChanged,
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error) : base("Store error: " + error) { PurchaseError = error; }
        public PurchaseError PurchaseError { get; }
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public string Payload { get; set; }
        public DateTime TransactionDateUtc { get; set; }
        public bool AutoRenewing { get; set; }
        public bool IsAcknowledged { get; set; }
        public PurchaseState State { get; set; }
        public ConsumptionState ConsumptionState { get; set; }
        public ItemType ItemType { get; set; }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases = true);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null);
        Task<bool> AcknowledgePurchaseAsync(string purchaseToken);
        Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier);
    }

    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; } = new InAppBillingImplementation();
    }

    public class InAppBillingImplementation : IInAppBilling
    {
        readonly List<InAppBillingPurchase> purchases = new List<InAppBillingPurchase>();

        /// <summary>Puts a purchase into the store's account. For tests only.</summary>
        public static void AddPurchase(string productId, ItemType itemType)
        {
            var store = (InAppBillingImplementation)CrossInAppBilling.Current;
            lock (store.purchases)
                store.purchases.Add(new InAppBillingPurchase
                {
                    Id = Guid.NewGuid().ToString("N"),
                    ProductId = productId,
                    PurchaseToken = Guid.NewGuid().ToString("N"),
                    TransactionDateUtc = DateTime.UtcNow,
                    AutoRenewing = itemType == ItemType.Subscription,
                    State = PurchaseState.Purchased,
                    ItemType = itemType,
                });
        }

        /// <summary>
        /// Reports a connection with no store behind it and ignores enablePendingPurchases, while
        /// the plugin can answer false when the store cannot be reached.
        /// </summary>
        public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        /// <summary>
        /// Every requested id comes back with the same fixed name and price, even an id the store
        /// does not list, while the plugin returns only products the store knows.
        /// </summary>
        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
            => Task.FromResult(productIds.Select(id => new InAppBillingProduct
            {
                ProductId = id,
                Name = "JallaVio Premium",
                Description = itemType == ItemType.Subscription ? "Monthly subscription" : "One month",
                LocalizedPrice = "4,99 €",
            }));

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            lock (purchases)
                return Task.FromResult<IEnumerable<InAppBillingPurchase>>(purchases.Where(p => p.ItemType == itemType).ToList());
        }

        /// <summary>
        /// The throw leaves the call itself rather than a returned task, while the plugin fails
        /// through the awaited task.
        /// </summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null)
            => throw new InAppBillingPurchaseException(PurchaseError.PaymentNotAllowed);

        public Task<bool> AcknowledgePurchaseAsync(string purchaseToken)
        {
            lock (purchases)
                foreach (var purchase in purchases.Where(p => p.PurchaseToken == purchaseToken))
                    purchase.IsAcknowledged = true;
            return Task.FromResult(true);
        }

        public Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier)
        {
            lock (purchases)
                return Task.FromResult(purchases.RemoveAll(p => p.ProductId == productId && p.PurchaseToken == transactionIdentifier) > 0);
        }
    }
}
