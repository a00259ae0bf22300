/*
 * Measurement of InstrumentType.GenericPaint that only passes fixed arguments to MeasurementBase
 * and adds nothing else.
 */
namespace AN.Serialization.Instruments.MixMan
{
    public class GenericPaintMeasurement : MeasurementBase
    {
        public GenericPaintMeasurement()
            : base("1.0", InstrumentType.GenericPaint, null)
        { }
    }
}
