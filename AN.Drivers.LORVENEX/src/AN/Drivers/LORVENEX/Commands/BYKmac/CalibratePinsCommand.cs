/*
 * Starts pin calibration on the device, then reads a status reply and turns it into a boolean
 * Result. Execute opens the connection, sends the start request, sends the status request and
 * hands its reply to SetResult. Connection exceptions pass through unchanged, and any other
 * failure is wrapped as an execution exception. Close and the timing trace always run in finally.
 */
using System;
using System.Diagnostics;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;


namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    public sealed class CalibratePinsCommand : CustomExecutionCommand, ICommandWithResult<bool>
    { 

        #region Overrides of SimpleCommand

        public override string CommandDescription
        {
            get
            {
                return "Performs pin calibration of the device.";
            }
        }

        public override DriverCommand DriverCommand
        {
            get
            {
                return DriverCommand.CalibratePins;
            }
        }

        public CalibratePinsCommand(BYKConnection instrument) 
            : base(instrument, 50)
        {
        }

        #endregion

        #region Overrides of CustomExecutionCommand<object>
        
        public override void Execute()
        {
            var instrument = 0;
            // Ticks count 100 ns units. For example, a 20,000,000-tick difference is logged as 2
            // seconds.
            var starttime = DateTime.Now.Ticks;
            try
            {
                Open(ref instrument);

                // Starts the calibration with the base retry count. The result is then read with a
                // separate request.
                NativeWrapper.ExecuteSimpleFmtCommand(instrument, new byte[] { 0x22, 0x00 }, CommandTrials); //START PIN CALIBRATION

                // The reply is tab-separated, and only its fourth field is used.
                var result = NativeWrapper.ExecuteFmtCommand(instrument, new byte[] {0x03, 0x00}, 50);

                SetResult(result);

            }
            catch (BYKConnectionException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", ex);
            }
            finally
            {

                // Close runs on success and on failure alike, so every path ends by closing the
                // connection.
                Close(instrument);

                Trace.WriteLine(string.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - starttime).TotalSeconds));
            }
        }

        private void SetResult(string commandResult)
        {
            try
            {
                // For example, "12\t5\t3\t0" gives a fourth field of "0" and a false Result, while
                // "12\t5\t3\t1" gives true. A field such as "0 " with trailing text also counts as
                // true.
                var items = commandResult.Split('\t');
                // Any fourth field other than exactly "0" counts as success. A reply with fewer
                // than four fields is a parse error.
                Result = items[3] != "0";
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        #endregion

        #region Implementation of ICommandWithResult<out bool>

        /// <summary>
        /// SetResult is the only writer of Result, so a run that throws before parsing leaves it at
        /// its default of false.
        /// </summary>
        public bool Result { get; private set; }

        #endregion
    }
}
