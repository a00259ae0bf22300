namespace AN.Serialization.Instruments.BYK
{
    /// <summary>
    /// Color2 View Measurement, usually with create parameter
    /// </summary>
    public class Color2ViewMeasurement : Spectro2GuideBaseMeasurement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Color2ViewMeasurement"/> class.
        /// </summary>
        public Color2ViewMeasurement()
            : base(default(string), InstrumentType.Color2View)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Color2ViewMeasurement"/> class.
        /// </summary>
        /// <param name="visualCoarseness">Visual Coarseness</param>
        public Color2ViewMeasurement(int visualCoarseness)
            : base(null, InstrumentType.Color2View, visualCoarseness)
        {
            // The same value is already passed to the base constructor, and it is assigned again
            // here through the property after the base constructor has run.
            this.VisualCoarseness = visualCoarseness;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Color2ViewMeasurement"/> class.
        /// </summary>
        /// <param name="visualCoarseness">Visual Coarseness</param>
        /// <param name="isFluorescent">Is the measurement fluorescent</param>
        /// <param name="deltaFl">Delta F(luorescent)</param>
        /// <param name="lValue">L-Value</param>
        /// <param name="aValue">A-Value</param>
        /// <param name="bValue">B-Value</param>
        public Color2ViewMeasurement(int visualCoarseness, bool isFluorescent, float deltaFl, double lValue, double aValue, double bValue)
            : base(null, InstrumentType.Color2View, visualCoarseness, isFluorescent, deltaFl, lValue, aValue, bValue)
        {
        }
    }
}
