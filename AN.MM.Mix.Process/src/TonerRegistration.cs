/*
 * Holds one toner's pour record, with its codes, desired and poured amounts and density, and
 * defines the units a layer's integer UnitOfMeasure is cast to when its poured amount is
 * recalculated.
 */
namespace AN.MM.Mix.Process
{
    public class TonerRegistration
    {
        public string BatchId { get; set; }
        public int SequenceNumber { get; set; }
        public string TonerCode { get; set; }
        public string TonerCodeAlias { get; set; }
        public string TonerDescription { get; set; }
        public double DesiredAmount { get; set; }

        public double Poured { get; set; }

        public double CumulativePoured { get; set; }
        
        public double Density { get; set; }

        public bool IsNonColorComponent { get; set; }

        /// <summary>
        /// Poured starts at zero, which is already the default for a double.
        /// </summary>
        public TonerRegistration()
        {
            Poured = 0;
        }
    }

    public enum UnitOfMeasure
    {
        /// <summary>
        /// Liter has no case of its own in RecalculateActualAmount, so it reaches the default
        /// branch, which keeps the volume figure.
        /// </summary>
        Liter = 0,
        Milliliter = 1,
        Gallon = 2,
        Kilogram = 3,
        Pint = 4,
        Quart = 5,
        Ounce = 6,
        Gram = 7
    }
}
