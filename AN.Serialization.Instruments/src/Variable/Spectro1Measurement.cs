/*
 * Measurement of InstrumentType.Spectro1 that only forwards fixed arguments to MeasurementBase and
 * declares nothing else.
 */
namespace AN.Serialization.Instruments.Variable
{
    public class Spectro1Measurement : MeasurementBase
    {
        #region Constructor 

        public Spectro1Measurement()
            : base("1.0", InstrumentType.Spectro1, null)
        { }

        #endregion
    }
}
