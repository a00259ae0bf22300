/*
 * Plain data holder for one layer request: its number, initial amount, integer unit code, primer
 * flag and formula layer.
 */
namespace AN.MM.Mix.Process
{
    public class LayerRequest
    {
        public int LayerNumber { get; set; }

        public double InitialAmount { get; set; }

        public int UnitOfMeasure { get; set; }

        public bool IsPrimer { get; set; }

        public PaintSystemFormulaLayer FormulaLayer { get; set; }
    }
}
