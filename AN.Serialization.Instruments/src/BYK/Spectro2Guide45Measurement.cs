namespace AN.Serialization.Instruments.BYK
{
    /// <summary>
    /// Spectro2Guide45 Measurement, usually with create parameter
    /// </summary>
    public class Spectro2Guide45Measurement : Spectro2GuideBaseMeasurement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Spectro2Guide45Measurement"/> class.
        /// </summary>
        public Spectro2Guide45Measurement()
            : base(null, InstrumentType.Spectro2Guide45)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Spectro2Guide45Measurement"/> class.
        /// </summary>
        /// <param name="visualCoarseness">Visual Coarseness</param>
        public Spectro2Guide45Measurement(int visualCoarseness)
            : base(null, InstrumentType.Spectro2Guide45, visualCoarseness)
        {
            // The same value is already passed to the base constructor, and it is assigned again
            // here through the property after the base constructor has run.
            this.VisualCoarseness = visualCoarseness;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Spectro2Guide45Measurement"/> class.
        /// </summary>
        /// <param name="visualCoarseness">Visual Coarseness</param>
        /// <param name="isFluorescent">Is the measurement fluorescent</param>
        /// <param name="deltaFl">Delta F(luorescent)</param>
        /// <param name="lValue">L-Value</param>
        /// <param name="aValue">A-Value</param>
        /// <param name="bValue">B-Value</param>
        public Spectro2Guide45Measurement(int visualCoarseness, bool isFluorescent, float deltaFl, double lValue, double aValue, double bValue)
            : base(null, InstrumentType.Spectro2Guide45, visualCoarseness, isFluorescent, deltaFl, lValue, aValue, bValue)
        {
        }
    }
}
