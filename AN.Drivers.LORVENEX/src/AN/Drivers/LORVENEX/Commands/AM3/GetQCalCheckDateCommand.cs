/*
 * Reads the QCal check date with one fixed request and hands the reply text to
 * NativeWrapper.ConvertToDate.
 */
using System;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.AM3
{
    internal sealed class GetQcalCheckDateCommand : SingleCommand, ICommandWithResult<DateTime>
    {
        public override string CommandDescription
        { get { return "Retrieves the QCal check date from the device."; } }
        public override DriverCommand DriverCommand { get { return DriverCommand.GetQcalCheckDate; } }

        public GetQcalCheckDateCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        public DateTime Result { get; private set; }

        protected override byte[] GetCommandObject()
        {
            return new byte[] { 0x09, 0x01 };
        }

        protected override void SetResult(string commandResult)
        {
            try
            {
                // The calibration-details command only traces a bad date. Here, a conversion
                // failure ends the command with a BYKCommandResultException.
                Result = NativeWrapper.ConvertToDate(commandResult);
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(this.DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
    }
}
