/*
 * Declares the ERX145 measurement, version "1.0", with nothing beyond the base class.
 */
using AN.Serialization.Measurement;

namespace AN.Serialization.Instruments.XRite
{
    public class ERX145Measurement : MeasurementBase
    {
        public ERX145Measurement()
            : base("1.0", InstrumentType.ERX145)
        {
        }

    }
}
