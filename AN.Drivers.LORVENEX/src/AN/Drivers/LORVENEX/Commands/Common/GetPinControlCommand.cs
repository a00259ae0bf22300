using System;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Commands.Common
{
    /// <summary>
    ///     This command acts a sort of getter command to retrieve the pincontrol flag.
    /// </summary>
    public sealed class GetPinControlCommand : SingleCommand
    {
        /// <summary>
        ///     Gets the driver command.
        /// </summary>
        /// <value>
        ///     The driver command.
        /// </value>
        public override DriverCommand DriverCommand => DriverCommand.GetPinControl;

        /// <summary>
        ///     Gets the command description.
        /// </summary>
        /// <value>
        ///     The command description.
        /// </value>
        public override string CommandDescription => "This command will control the pincheck status, if enabled the status of the pins will be checked before a measurement is taken.";

        /// <summary>
        ///     Initializes a new instance of the <see cref="GetPinControlCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        public GetPinControlCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        /// <summary>
        ///     Sets the result of the pincontrol flag
        /// </summary>
        /// <param name="commandResult">The command result.</param>
        protected override void SetResult(string commandResult)
        {
            // Any nonzero byte value counts as enabled. Parse errors are not wrapped here, so a
            // non-numeric reply or a value above 255 propagates as the raw conversion exception.
            Result = Convert.ToBoolean(Convert.ToByte(commandResult));
        }

        /// <summary>
        ///     Gets a value indicating whether [pin control true false ].
        /// </summary>
        /// <value><c>true</c> if [pin control true false ]; otherwise, <c>false</c>.</value>
        public bool Result { get; private set; }

        /// <summary>
        ///     Gets the command object.
        /// </summary>
        protected override byte[] GetCommandObject()
        {
            // There is no third byte: this command only reads the flag that SetPinControlCommand
            // writes.
            return new byte[] { 72, 0 };
        }
    }
}
