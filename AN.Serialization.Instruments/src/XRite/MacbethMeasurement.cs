/*
 * Declares the Macbeth measurement, version "1.0", and exposes a visual coarseness value kept in a
 * tag.
 */
using System.ComponentModel.DataAnnotations;
using AN.Serialization.Measurement;
using Newtonsoft.Json;

namespace AN.Serialization.Instruments.XRite
{
    public class MacBethMeasurement : MeasurementBase
    {
        private int? _visualCoarseness;

        public MacBethMeasurement()
            : base("1.0", InstrumentType.Macbeth)
        {
        }

        public int? VisualCoarseness
        {
            get
            {
                int value;
                // A tag value that can be read overrides the cached field; otherwise the last
                // assigned value is returned.
                if (TryGetTagValue(GlobalConstants.VisualCoarsenessTag, out value))
                {
                    _visualCoarseness = value;
                }

                return _visualCoarseness;
            }
            set
            {
                this._visualCoarseness = value;
                // The setter updates both the cached field and the tag, so the getter stays
                // consistent.
                AddTagValue(GlobalConstants.VisualCoarsenessTag, value);
            }
        }
    }
}
