/*
 * Asks the device how many job list records it holds with one fixed two-byte request and returns
 * the reply as an int.
 */
using System;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.AM3
{
    internal sealed class GetWorkListCountCommand : SingleCommand, ICommandWithResult<int>
    {
        public override string CommandDescription { get { return "Retrieves the amount of job list records on the device."; } }
        public override DriverCommand DriverCommand { get { return DriverCommand.GetJoblistRecordCount; } }

        public GetWorkListCountCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        protected override byte[] GetCommandObject()
        {
            return new byte[] { 0x08, 0x10 };
        }

        protected override void SetResult(string commandResult)
        {
            try
            {
                // The reply must be an integer in Int32 range, with only a sign or surrounding
                // whitespace allowed. Other text, or an overflow, throws and is rethrown as
                // BYKCommandResultException with the raw reply.
                Result = Convert.ToInt32(commandResult);
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        public int Result { get; private set; }
    }
}
