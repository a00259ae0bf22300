/*
 * Measurement of InstrumentType.Lambda950 that passes fixed base arguments and declares no
 * members.
 */
namespace AN.Serialization.Instruments.PerkinElmer
{
    public class Lambda950Measurement : MeasurementBase
    {
        public Lambda950Measurement()
            : base("1.0", InstrumentType.Lambda950, null)
        { }
    }
}
