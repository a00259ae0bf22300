using System;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Commands.Common
{
    /// <summary>
    ///     With this command you can enable or disable the pincheck functionality in the Flare and BYKmac.
    /// </summary>
    public sealed class SetPinControlCommand : SimpleCommand
    {
        /// <summary>
        ///     The enable - this boolean value will indicate if extra validation on the pins before performing a measurement will
        ///     be enabled
        /// </summary>
        private readonly int _enable;

        /// <summary>
        ///     Gets the driver command.
        /// </summary>
        /// <value>
        ///     The driver command.
        /// </value>
        public override DriverCommand DriverCommand => DriverCommand.SetPinControl;

        /// <summary>
        ///     Gets the command description.
        /// </summary>
        /// <value>
        ///     The command description.
        /// </value>
        public override string CommandDescription => "This command will set the pin control flag, if enabled the status of the pins will be checked before a measurement is taken.";

        /// <summary>
        ///     Initializes a new instance of the <see cref="SetPinControlCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="enable">Whether the pin control is enabled.</param>
        public SetPinControlCommand(BYKConnection instrument, bool enable)
            : base(instrument, 50)
        {
            // The flag is kept as 0 or 1, so the third command byte can only ever be 0 or 1.
            _enable = enable ? 1 : 0;
        }

        /// <summary>
        ///     Gets the command object.
        /// </summary>
        protected override byte[] GetCommandObject()
        {
            // The first two bytes select the command and the third carries the flag.
            // Convert.ToByte cannot overflow for 0 or 1.
            return new byte[] { 71, 0, Convert.ToByte(_enable) };
        }
    }
}
