/*
 * Pairs a text label with a numeric amount as a small value type.
 */
namespace AN.InstrumentManager.UI.PrintModels
{
    internal struct LabeledAmount
    {
        public string Label { get; set; }
        public double Amount { get; set; }
    }
}
