/*
 * Resets the instrument to its defaults. The class gives its SimpleCommand base only a one-byte
 * command object, a description and a DriverCommand, and exposes no result.
 */
namespace AN.Drivers.LORVENEX.Commands.BYKTriGloss
{
    using Base;

    using AN.Drivers.LORVENEX.Enums;

    /// <summary>
    /// Performs a reset on the instrument.
    /// </summary>
    public sealed class ResetInstrumentCommand : SimpleCommand
    {
        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="ResetInstrumentCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        public ResetInstrumentCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        #endregion Constructors

        #region Properties (2)

        public override string CommandDescription
        {
            get
            {
                return "This command will reset the instrument to its defaults.";
            }
        }

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.ResetInstrumentDefaults;
            }
        }
        #endregion Properties

        #region Methods (1)

        protected override byte[] GetCommandObject()
        {
            // A single byte, with no argument byte after the command number.
            return new byte[] { 39 };
        }
        #endregion Methods
    }
}
