/*
 * Carries the device fields for a post; unlike DeviceIdModel, it has no Id and no dates.
 */
namespace JallaVio.Model.REST
{
    public class PostDeviceIdModel
    {
        public string DeviceToken { get; set; }
        public string PushToken { get; set; }
        public bool IsPurchased { get; set; }
        public string PurchaseToken { get; set; }
        public string PaidUntil { get; set; }
    }
}
