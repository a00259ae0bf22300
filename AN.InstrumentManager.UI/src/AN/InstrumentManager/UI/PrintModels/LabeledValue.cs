/*
 * Pairs a text label with a text value as a small value type.
 */
namespace AN.InstrumentManager.UI.PrintModels
{
    internal struct LabeledValue
    {
        public string Label { get; set; }
        public string Value { get; set; }
    }
}
