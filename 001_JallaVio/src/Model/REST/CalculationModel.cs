/*
 * Carries one value per team for corners, possession, shots off and on target and dangerous
 * attacks, plus a total for each side. All are long integers, and nothing here checks their range.
 */
namespace JallaVio.Model.REST
{
    public class CalculationModel
    {
        public long PcornerHome { get; set; }
        public long PpossessionHome { get; set; }
        public long PshotOffTargetHome { get; set; }
        public long PshotOnTargetHome { get; set; }
        public long PdangerousAttackHome { get; set; }
        public long PcornerAway { get; set; }
        public long PpossessionAway { get; set; }
        public long PshotOffTargetAway { get; set; }
        public long PshotOnTargetAway { get; set; }
        public long PdangerousAttackAway { get; set; }
        public long TotalPercentHome { get; set; }
        public long TotalPercentAway { get; set; }
    }
}
