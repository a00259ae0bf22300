/*
 * Small value types used by the print label models: a label with a numeric amount, a label with a
 * text value, and a UFI code with its weight percentage. As structs, they are copied on
 * assignment.
 */
namespace AN.InstrumentManager.UI.PrintModels.DataStructs
{
    internal struct LabeledAmount
    {
        #region Public Properties

        public string Label { get; set; }
        public double Amount { get; set; }

        #endregion Public Properties
    }

    internal struct LabeledValue
    {
        #region Public Properties

        public string Label { get; set; }
        public string Value { get; set; }

        #endregion Public Properties
    }

    public struct UfiRule
    {
        #region Public Properties

        public string UfiCode { get; set; }
        public double WeightPercentage { get; set; }

        #endregion Public Properties
    }
}
