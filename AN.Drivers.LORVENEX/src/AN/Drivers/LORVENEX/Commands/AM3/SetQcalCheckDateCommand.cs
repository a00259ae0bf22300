/*
 * Builds and sends a one-off QCAL check-date frame over a connection opened and closed inside
 * Execute. The device's reply to a date query is parsed by ToDateTime, moved two days ahead,
 * packed field by field into a nine-byte frame, and sent. Connection exceptions pass through
 * unchanged, all other failures are wrapped in a command execution exception, and the handle is
 * closed in every case.
 */
namespace AN.Drivers.LORVENEX.Commands.AM3
{
    #region Using Directives
    using System.Diagnostics;
    using System;
    using Base;
    using Drivers;
    using Enums;
    using Exceptions;
    #endregion

    /// <summary>
    /// Reads the device's current date and time and writes a QCAL check date two days after it.
    /// </summary>
    internal sealed class SetQcalCheckDateCommand : CustomExecutionCommand, ICommandWithResult<bool>
    {
        #region Properties
        public override Enums.DriverCommand DriverCommand
        {
            get { return Enums.DriverCommand.SetQcalCheckDate; }
        }

        public override string CommandDescription
        {
            get { return "This command will set the QCAL check date."; }
        }
        #endregion

        public SetQcalCheckDateCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        #region Execution members
        public override void Execute()
        {
            int instrumentHandle = default(int);
            var t1 = DateTime.Now.Ticks;

            try
            {
                Open(ref instrumentHandle);

                // The reply string goes straight to ToDateTime; a reply shorter than 17 characters
                // (18 with a leading quote) makes Substring throw, and that is wrapped as an
                // execution error.
                var instrumentDateTime = NativeWrapper.ExecuteFmtCommand(instrumentHandle,
                                                new byte[] { (byte)ByMacCommand.GetProductionDate, 0 }, 50);

                // A device time of 03/15/24 10:00:00 gives a check date of 2024-03-17
                // 10:00:00.
                var calibrationDueDate = ToDateTime(instrumentDateTime).AddDays(2);

                // After the command byte and byte 1, the time fields run from seconds up to year,
                // each passed through convertToBCD.
                var commandObject = new byte[9];
                commandObject[0] = (byte)ByMacCommand.SetQcalCheckDate;
                // Byte 1 is 1 here, and byte 5 stays zero, matching the date-time frame layout.
                commandObject[1] = 1;
                commandObject[2] = BYKmac.CommandHelper.convertToBCD(calibrationDueDate.Second);
                commandObject[3] = BYKmac.CommandHelper.convertToBCD(calibrationDueDate.Minute);
                commandObject[4] = BYKmac.CommandHelper.convertToBCD(calibrationDueDate.Hour);
                commandObject[5] = 0;
                commandObject[6] = BYKmac.CommandHelper.convertToBCD(calibrationDueDate.Day);
                commandObject[7] = BYKmac.CommandHelper.convertToBCD(calibrationDueDate.Month);
                // Subtracting 2000 mirrors the 20YY assumption in ToDateTime, so 2024 is sent as
                // 24.
                commandObject[8] = BYKmac.CommandHelper.convertToBCD(calibrationDueDate.Year - 2000);

                // The send's reply is not inspected; reaching the next line without an exception
                // is the only success test.
                NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, commandObject, 50);
                Result = true;
            }
            catch (BYKConnectionException)
            {
                // This clause must stay ahead of the general catch below, or connection failures
                // would be wrapped like any other error.
                throw;
            }
            catch (Exception exception)
            {
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", exception);
            }
            finally
            {
                // If Open throws, Close still runs with whatever instrumentHandle holds, which is
                // zero if Open never set it.
                Close(instrumentHandle);
                Trace.WriteLine(string.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - t1).TotalSeconds));
            }
        }

        /// <summary>
        /// Expects "MM/DD/YY HH:MM:SS", optionally led by a quote, which shifts every offset by
        /// one; the year is assumed to be 20YY.
        /// </summary>
        private DateTime ToDateTime(string commandResult)
        {
            // For "\"03/15/24 10:00:00\"" index is 1, so month comes from Substring(1, 2), giving
            // "03".
            var index = commandResult.StartsWith("\"") ? 1 : 0;
            // "20" + "24" gives 2024.
            var year = Convert.ToInt32("20" + commandResult.Substring(6 + index, 2));
            var day = Convert.ToInt32(commandResult.Substring(3 + index, 2));
            var month = Convert.ToInt32(commandResult.Substring(0 + index, 2));
            var hour = Convert.ToInt32(commandResult.Substring(9 + index, 2));
            var minute = Convert.ToInt32(commandResult.Substring(12 + index, 2));
            var second = Convert.ToInt32(commandResult.Substring(15 + index, 2));
            // Out-of-range fields throw here, and the exception is wrapped by Execute.
            return new DateTime(year, month, day, hour, minute, second);
        }

        #endregion

        #region ICommandResult Members

        /// <summary>
        /// Set to true only after the frame is sent; Execute never assigns false.
        /// </summary>
        public bool Result { get; private set; }
        #endregion
    }
}
