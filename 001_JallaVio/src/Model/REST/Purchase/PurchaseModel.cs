using System;

namespace JallaVio.Model.REST.Purchase
{
    /// <summary>
    /// A store purchase as it is reported to the backend.
    /// </summary>
    public class PurchaseModel
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public string Payload { get; set; }
        public DateTime TransactionDateUtc { get; set; }
        public bool AutoRenewing { get; set; }
        public bool IsAcknowledged { get; set; }
        public PurchaseStates.ConsumptionState ConsumptionState { get; set; }
        public PurchaseStates.PurchaseState PurchaseState { get; set; }
        public int ValidityInMonths { get; set; }
        public PurchaseStates.OsType OsType { get; set; }
    }

    /// <summary>
    /// The names follow the store's own states, so they can be parsed from them.
    /// </summary>
    public static class PurchaseStates
    {
        public enum ConsumptionState { NoYetConsumed, Consumed }

        public enum PurchaseState { Purchased, Canceled, Refunded, Purchasing, Failed, Restored, Deferred, FreeTrial, PaymentPending, Unknown }

        public enum OsType { iOS, Android }
    }

    public class PurchaseRequestModel
    {
        public string Id { get; set; }
        public PurchaseModel Purchase { get; set; }
    }
}
