/*
 * Describes a device record with id, tokens and purchase state. The dates are kept as strings, so
 * no date parsing happens here.
 */
namespace JallaVio.Model.REST
{
    public class DeviceIdModel
    {
        public string Id { get; set; }
        public string CreatedDate { get; set; }
        public string UpdateDate { get; set; }
        public string DeviceToken { get; set; }
        public string PushToken { get; set; }
        public bool IsPurchased { get; set; }
        public string PurchaseToken { get; set; }
        public string PaidUntil { get; set; }
        public bool IsFree { get; set; }
    }
}
