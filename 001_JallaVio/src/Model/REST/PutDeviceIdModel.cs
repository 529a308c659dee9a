/*
 * Wraps one Message string and nothing else.
 */
namespace JallaVio.Model.REST
{
    public class PutDeviceIdModel
    {
        public string Message { get; set; }
    }
}
