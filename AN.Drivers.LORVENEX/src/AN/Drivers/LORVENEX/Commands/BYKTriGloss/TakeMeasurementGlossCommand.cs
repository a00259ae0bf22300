/*
 * Triggers a gloss measurement without reading any values back. Besides a description and
 * DriverCommand, the two-byte command object is all this class adds to its SimpleCommand base.
 * MeasureGlossCommand sends these same bytes and then reads the values itself.
 */
namespace AN.Drivers.LORVENEX.Commands.BYKTriGloss
{
    using Base;

    using AN.Drivers.LORVENEX.Enums;

    /// <summary>
    /// Performs a gloss measurement.
    /// </summary>
    public sealed class TakeMeasurementGlossCommand : SimpleCommand
    {
        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="TakeMeasurementGlossCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        public TakeMeasurementGlossCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        #endregion Constructors

        #region Properties (2)

        public override string CommandDescription
        {
            get
            {
                return "This will measure the gloss.";
            }
        }

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.TakeMeasurementGloss;
            }
        }
        #endregion Properties

        #region Methods (1)

        // Protected Methods (1) 

        protected override byte[] GetCommandObject()
        {
            // The second byte is fixed at 5, and no constructor parameter changes it.
            return new byte[] { 9, 5 };
        }
        #endregion Methods
    }
}
