/*
 * A SimpleCommand for the reset-to-defaults request: it only names the driver command and builds
 * the payload, and hands the connection and the value 50 to the base class.
 */
namespace AN.Drivers.LORVENEX.Commands.AM3
{
    #region Using Directives
    using Base;
    using Enums;
    #endregion

    internal sealed class ResetInstrumentCommand : SimpleCommand
    {
        #region Properties
        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.ResetInstrumentDefaults;
            }
        }

        public override string CommandDescription
        {
            get
            {
                return "This command will reset the instrument to its defaults.";
            }
        }
        #endregion

        public ResetInstrumentCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        /// <summary>
        /// The payload is two bytes: the reset command code followed by a zero byte.
        /// </summary>
        protected override byte[] GetCommandObject()
        {
            return new byte[] { (byte)ByMacCommand.ResetInstrumentdefaults, 0 };
        }
    }
}
