/*
 * Resets the instrument to its defaults by sending a fixed two-byte request through the
 * SimpleCommand base. Unlike the other commands here, it declares no Result and no reply parsing.
 */
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    public sealed class ResetInstrumentCommand : SimpleCommand
    {
        public override DriverCommand DriverCommand { get { return DriverCommand.ResetInstrumentDefaults; } }

        public override string CommandDescription { get { return "This command will reset the instrument to its defaults."; } }

        public ResetInstrumentCommand(BYKConnection instrument)
            : base(instrument, Consts.DEFAULT_NUMBER_OF_RETRIES)
        {
        }

        protected override byte[] GetCommandObject()
        {
            return new byte[] { 19, 0 };
        }
    }
}
