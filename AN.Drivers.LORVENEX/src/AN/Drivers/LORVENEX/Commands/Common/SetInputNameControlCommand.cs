using System;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Commands.Common
{
    /// <summary>
    ///     With this command you can enable or disable the displaying of the sample name on the unit / instrument.
    /// </summary>
    public sealed class SetInputNameControlCommand : SimpleCommand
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
        public override DriverCommand DriverCommand => DriverCommand.SetInputNameControl;

        /// <summary>
        ///     Gets the command description.
        /// </summary>
        /// <value>
        ///     The command description.
        /// </value>
        public override string CommandDescription => "This command will enable or disable the input sample name control on the device.";

        /// <summary>
        ///     Initializes a new instance of the <see cref="SetInputNameControlCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument connection.</param>
        /// <param name="enable">Whether the input sample name control is enabled.</param>
        public SetInputNameControlCommand(BYKConnection instrument, bool enable)
            : base(instrument, 50)
        {
            _enable = enable;
        }

        /// <summary>
        ///     Gets the command object.
        /// </summary>
        protected override byte[] GetCommandObject()
        {
            // The third byte is 1 to enable and 0 to disable sample-name input.
            return new byte[] { 55, 0, Convert.ToByte(_enable) };
        }
    }
}
