/*
 * Represents a BYK measurement of instrument type AutomatchicVision2, format "1.0", exposing a
 * nullable visual coarseness stored in a field and a base class tag.
 */
namespace AN.Serialization.Instruments.BYK
{
    using Enums;

    public class AutomatchicVision2Measurement : BykMeasurementBase
    {
        int? _visualCoarseness;

        public AutomatchicVision2Measurement()
            : base("1.0", InstrumentType.AutomatchicVision2)
        {
        }

        public int? VisualCoarseness
        {
            get
            {
                int value;
                // When the tag is missing the getter falls back to the field, which stays null
                // until first set.
                if (this.TryGetTagValue(GlobalConstants.VisualCoarsenessTag, out value))
                {
                    _visualCoarseness = value;
                }

                return _visualCoarseness;
            }
            set
            {
                _visualCoarseness = value;
                AddTagValue(GlobalConstants.VisualCoarsenessTag, value);
            }
        }
    }
}
