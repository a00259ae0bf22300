/*
 * Per-component pour record: MixRegistration writes Poured, rescales DesiredAmount and fills
 * CumulativePoured, and MixLayer converts Poured to volume through Density.
 */
namespace AN.MM.Mix.Process
{
    public class MixComponent
    {
        public int SequenceNumber { get; set; }
        public double DesiredAmount { get; set; }
        public double Poured { get; set; }
        public double CumulativePoured { get; set; }
        public double Density { get; set; }
        public bool IsReadyToSprayComponent { get; set; }
        public string Description { get; set; }
        public string TonerDescription { get; set; }
    }
}
