/*
 * Reads whether the pin check before measurement is enabled, turning the numeric reply into a
 * bool.
 */
using System;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.AM3
{
    public sealed class GetPinControlCommand : SingleCommand
    {
        public override DriverCommand DriverCommand { get { return DriverCommand.GetPinControl; } }

        public override string CommandDescription
        { get { return "This command will control the pincheck status, if enabled the status of the pins will be checked before a measurement is taken."; } }

        public GetPinControlCommand(BYKConnection instrument) : base(instrument, 50)
        {
        }

        protected override void SetResult(string commandResult)
        {
            // "0" gives false and any other byte value gives true. With no local try/catch, a
            // reply that is not a number from 0 to 255 surfaces as the raw conversion exception
            // rather than as BYKCommandResultException.
            this.Result = Convert.ToBoolean(Convert.ToByte(commandResult));
        }

        public bool Result { get; private set; }

        protected override byte[] GetCommandObject()
        {
            return new byte[] { 0x07, 0x00 };
        }
    }
}
