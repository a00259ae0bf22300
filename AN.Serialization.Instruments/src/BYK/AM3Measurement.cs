/*
 * Holds a BYK measurement of instrument type AM3, format version "1.0", whose visual coarseness is
 * kept both in a field and in the base class tag store.
 */
using AN.Serialization.Instruments.Enums;

namespace AN.Serialization.Instruments.BYK
{
    // ReSharper disable once InconsistentNaming
    public class AM3Measurement : BykMeasurementBase
    {
        int? _visualCoarseness;

        public AM3Measurement() : base("1.0", InstrumentType.AM3)
        {
        }

        public int? VisualCoarseness
        {
            get
            {
                int value;
                // A stored tag overrides the cached field; without one, the last set value, or
                // null, is returned.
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
