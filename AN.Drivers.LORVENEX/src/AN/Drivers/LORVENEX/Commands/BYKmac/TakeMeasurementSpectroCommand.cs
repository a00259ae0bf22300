/*
 * Runs a color-only measurement and reports whether new data became available. The order is fixed:
 * refuse while manual activity is detected, send the measurement command, check the spectro error,
 * poll up to 50 times, check again, and fail if no data arrived. Failures other than connection
 * errors end up wrapped in a command execution exception. The connection is closed and timed on
 * every path.
 */
using System;
using System.Diagnostics;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// Performs a color only measurement.
    /// </summary>
    public sealed class TakeMeasurementSpectroCommand : CustomExecutionCommand, ICommandWithResult<bool>
    {
        #region implementation of Command

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.TakeMeasurementSpectro; }
        }

        public override string CommandDescription
        {
            get { return "Performs a measurement of color only."; }
        }

        #endregion

        /// <summary>
        /// create instance of command.
        /// </summary>
        /// <param name="instrument">the instrument instance that could fire the command.</param>
        public TakeMeasurementSpectroCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        public override void Execute()
        {
            int instrumentHandle = 0;
            // start timing
            var start = DateTime.Now.Ticks;
            try
            {
                Open(ref instrumentHandle);

                // The probe also reports true when it fails for any reason, so the measurement is
                // blocked then as well.
                if (CommandHelper.ManualActivityInProgress(instrumentHandle))
                {
                    // The catch below wraps this in a command execution exception, with this
                    // exception as the inner one.
                    throw new Exception("Cannot initiate measurement, Please make sure there is no manual activity on the device.");
                }

                var cmd = new byte[] { 0xCA, 0x00 };
                NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, cmd);

                // An error code for this measurement stops the run before any polling.
                CommandHelper.CheckLastSpectroMeasurementError(instrumentHandle);

                // we need to verify that the spectro measurement is available.
                Result = CommandHelper.SpectroMeasurementAvailable(instrumentHandle);

                // Catches an error code set while the data was being polled.
                CommandHelper.CheckLastSpectroMeasurementError(instrumentHandle);

                // only continue if we have valid results
                if(!Result)
                    throw new Exception("Spectro measurement, no new measurement data available");
            }
            catch (BYKConnectionException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", exception);
            }
            finally
            {
                Close(instrumentHandle);

                // capture the executing time.
                Trace.WriteLine(String.Format("Command execution took: {0} seconds", new TimeSpan(DateTime.Now.Ticks - start).TotalSeconds));
            }
        }


        #region implementation of IResultCommand

        /// <summary>
        /// False until a run finds new data; a run without data also throws.
        /// </summary>
        public bool Result { get; private set; }

        #endregion
    }
}
