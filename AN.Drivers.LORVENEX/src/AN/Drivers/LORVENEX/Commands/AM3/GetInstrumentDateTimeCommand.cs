/*
 * Reads the instrument clock by overriding the request bytes and the reply parsing of the common
 * date-time command for this device family.
 */
using System;
using AN.Drivers.LORVENEX.Commands.Common;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.AM3
{
    internal sealed class GetInstrumentDateTimeCommand : Common.GetInstrumentDateTimeCommand
    {
        public GetInstrumentDateTimeCommand(BYKConnection connection) : base(connection)
        {
        }

        protected override void SetResult(string commandResult)
        {
            try
            {
                // Some replies start with a quote character, and i shifts every fixed offset by
                // one so both forms parse the same way.
                var i = commandResult.StartsWith("\"") ? 1 : 0;

                // Fields sit at fixed positions: month at 0-1, day at 3-4 and the two-digit year
                // at 6-7, then hours, minutes and seconds at 9, 12 and 15. The characters between
                // them are skipped unchecked, and a parsed year falls in 2000-2099.
                var year = Convert.ToInt32("20" + commandResult.Substring(6 + i, 2));
                var day = Convert.ToInt32(commandResult.Substring(3 + i,2));
                var month = Convert.ToInt32(commandResult.Substring(0 + i, 2));

                var hours = Convert.ToInt32(commandResult.Substring(9 + i, 2));
                var minutes = Convert.ToInt32(commandResult.Substring(12 + i, 2));
                var seconds = Convert.ToInt32(commandResult.Substring(15 + i, 2));

                // An impossible combination such as month 13 makes the DateTime constructor throw,
                // and the catch wraps that with the raw reply text.
                Result = new DateTime(year, month, day, hours, minutes, seconds);
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        protected override byte[] GetCommandObject()
        {
            return new byte[]{0x1A, 0x00};
        }
    }
}
