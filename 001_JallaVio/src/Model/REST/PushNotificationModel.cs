/*
 * A status and message pair, both plain strings.
 */
namespace JallaVio.Model.REST
{
    public class PushNotificationModel
    {
        public string Status { get; set; }
        public string Message { get; set; }
    }
}
