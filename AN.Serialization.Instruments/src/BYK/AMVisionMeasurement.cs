/*
 * Holds a BYK measurement of instrument type AMVision, version "1.0", with a nullable visual
 * coarseness mirrored in a base class tag.
 */
namespace AN.Serialization.Instruments.BYK
{
    using Enums;

    public class AMVisionMeasurement : BykMeasurementBase
    {
        int? _visualCoarseness;

        public AMVisionMeasurement()
            : base("1.0", InstrumentType.AMVision)
        {
        }

        public int? VisualCoarseness
        {
            get
            {
                int value;
                // Each read refreshes the field when TryGetTagValue succeeds, so a tag written
                // elsewhere wins over the cached value.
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
