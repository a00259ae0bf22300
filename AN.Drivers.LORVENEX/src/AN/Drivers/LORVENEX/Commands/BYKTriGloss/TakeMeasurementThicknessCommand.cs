/*
 * Triggers a thickness measurement in a chosen mode without reading results.
 * MeasureThicknessCommand sends the same trigger and then fetches the values itself. This class
 * gives its SimpleCommand base only the command object, a description and a DriverCommand.
 */
namespace AN.Drivers.LORVENEX.Commands.BYKTriGloss
{
    using Base;

    using AN.Drivers.LORVENEX.Enums;

    /// <summary>
    /// Performs a thickness measurement.
    /// </summary>
    public sealed class TakeMeasurementThicknessCommand : SimpleCommand
    {
        #region Fields (1)

        /// <summary>
        /// Set once in the constructor and read each time GetCommandObject builds the bytes.
        /// </summary>
        private readonly ThicknessMode _thicknessMode;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="TakeMeasurementThicknessCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="thicknessMode">The thickness mode.</param>
        public TakeMeasurementThicknessCommand(BYKConnection instrument, ThicknessMode thicknessMode)
            : base(instrument, 50)
        {
            _thicknessMode = thicknessMode;
        }

        #endregion Constructors

        #region Properties (2)

        public override string CommandDescription
        {
            get
            {
                return "This command will measure the thickness.";
            }
        }

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.TakeMeasurementThickness;
            }
        }
        #endregion Properties

        #region Methods (1)

        // Protected Methods (1) 

        protected override byte[] GetCommandObject()
        {
            // The enum is cast to byte, so values above 255 are reduced to their low byte.
            return new byte[] { 55, (byte)_thicknessMode };
        }
        #endregion Methods
    }
}
