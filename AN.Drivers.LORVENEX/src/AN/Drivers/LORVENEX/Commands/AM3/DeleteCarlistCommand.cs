/*
 * Defines the driver command that deletes all carlist items by sending one fixed two-byte payload
 * through the SimpleCommand base.
 */
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Commands.AM3
{
    internal sealed class DeleteCarlistCommand : SimpleCommand
    {
        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.DeleteCarlist; }
        }

        public override string CommandDescription
        {
            get
            {
                return "This command will delete  all carlist items.";
            }
        }

        public DeleteCarlistCommand(BYKConnection instrument)
            : base(instrument, 50)
        { }

        /// <summary>
        /// The payload is a constant, so every run of this command sends the same two bytes.
        /// </summary>
        protected override byte[] GetCommandObject()
        {
            return new byte[] { 0x14, 0x10 };
        }
    }
}
