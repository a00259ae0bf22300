using System;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Commands.Common
{
    /// <summary>
    ///     With this command you can enable or disable the display values functionality on the instrument.
    /// </summary>
    public sealed class SetDisplayValuesControlCommand : SimpleCommand
    {
        /// <summary>
        ///     The enable
        /// </summary>
        private readonly bool _enable;

        /// <summary>
        ///     Gets the driver command.
        /// </summary>
        /// <value>
        ///     The driver command.
        /// </value>
        public override DriverCommand DriverCommand => DriverCommand.SetDisplayValuesControl;

        /// <summary>
        ///     Gets the command description.
        /// </summary>
        /// <value>
        ///     The command description.
        /// </value>
        public override string CommandDescription => "This command will enable or disable the display values control on the device.";

        /// <summary>
        ///     Initializes a new instance of the <see cref="SetDisplayValuesControlCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument connection.</param>
        /// <param name="enable">Whether the display values control is enabled.</param>
        public SetDisplayValuesControlCommand(BYKConnection instrument, bool enable)
            : base(instrument, 50)
        {
            _enable = enable;
        }

        /// <summary>
        ///     Gets the command object.
        /// </summary>
        protected override byte[] GetCommandObject()
        {
            // The third byte is 1 to enable and 0 to disable the value display.
            return new byte[] { 54, 0, Convert.ToByte(_enable) };
        }
    }
}
