using System;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Commands.Common
{
    /// <summary>
    ///     With this command you can enable or disable the autofire functionality on the instrument.
    /// </summary>
    public sealed class SetAutofireCommand : SimpleCommand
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
        public override DriverCommand DriverCommand => DriverCommand.SetAutofire;

        /// <summary>
        ///     Gets the command description.
        /// </summary>
        /// <value>
        ///     The command description.
        /// </value>
        public override string CommandDescription => "With this command you can enable or disable the autofire option.";

        /// <summary>
        ///     Initializes a new instance of the <see cref="SetAutofireCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument connection.</param>
        /// <param name="enable">Whether autofire is enabled.</param>
        public SetAutofireCommand(BYKConnection instrument, bool enable)
            : base(instrument, 50)
        {
            // The flag is stored as bool; it becomes a byte only when the command is built.
            _enable = enable;
        }

        /// <summary>
        ///     Gets the command object.
        /// </summary>
        protected override byte[] GetCommandObject()
        {
            // Convert.ToByte(bool) yields 1 for true and 0 for false, so the third byte carries
            // the flag.
            return new byte[] { 53, 0, Convert.ToByte(_enable) };
        }
    }
}
