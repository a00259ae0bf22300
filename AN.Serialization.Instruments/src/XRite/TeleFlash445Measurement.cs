/*
 * Declares the Teleflash445 measurement, version "1.0", adding nothing to the base class.
 */
using System.ComponentModel.DataAnnotations;
using AN.Serialization.Measurement;

namespace AN.Serialization.Instruments.XRite
{
    public class TeleFlash445Measurement : MeasurementBase
    {
        public TeleFlash445Measurement()
            : base("1.0", InstrumentType.Teleflash445)
        {
        }
    }
}
