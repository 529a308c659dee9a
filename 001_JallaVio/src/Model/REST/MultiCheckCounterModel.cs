/*
 * Wraps a single int counter, which starts at zero.
 */
namespace JallaVio.Model.REST
{
    public class MultiCheckCounterModel
    {
        public int Counter { get; set; }
    }
}
