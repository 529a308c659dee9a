/*
 * Holds only the two team totals, as long values.
 */
namespace JallaVio.Model.REST
{
    public class CalculationViewModel
    {
        public long TotalPercentHome { get; set; }
        public long TotalPercentAway { get; set; }
    }
}
