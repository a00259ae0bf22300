/*
 * Reads the number of work list records stored on the device by sending a fixed two-byte request
 * and parsing the whole reply as an integer.
 */
using System;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    public sealed class GetWorkListCountCommand : SingleCommand, ICommandWithResult<int>
    {
        #region ICommand Members

        public override string CommandDescription { get { return "Retrieves the amount of job list records on the device."; } }

        public override DriverCommand DriverCommand { get { return DriverCommand.GetWorklistRecordCount; } }

        public int Result { get; private set; }

        #endregion ICommand Members

        public GetWorkListCountCommand(BYKConnection instrument)
            : base(instrument, Consts.DEFAULT_NUMBER_OF_RETRIES)
        {
        }

        protected override byte[] GetCommandObject()
        {
            return new byte[] { 0, 21 };
        }

        protected override void SetResult(string commandResult)
        {
            try
            {
                // Convert.ToInt32 uses the current culture and accepts surrounding whitespace, so
                // " 12 " yields 12. A null reply gives 0, and non-numeric or too-large text throws
                // and is wrapped below.
                this.Result = Convert.ToInt32(commandResult);
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(this.DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
    }
}
