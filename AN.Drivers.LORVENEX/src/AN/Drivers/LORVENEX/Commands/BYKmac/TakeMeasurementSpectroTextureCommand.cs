/*
 * Runs a combined color and texture measurement and reports whether both spectro and camera data
 * became available. Like the color-only command, it refuses to start during manual activity. It
 * then sends one measurement command and checks both error codes before and after polling. The
 * camera flag is queried once, only after the spectro poll succeeded, because && short-circuits.
 * Errors other than connection failures are wrapped.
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
    /// Performs a color and texture measurement.
    /// </summary>
    public sealed class TakeMeasurementSpectroTextureCommand : CustomExecutionCommand, ICommandWithResult<bool>
    {
        #region implementation of Command

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.TakeMeasurementSpectroCamera; }
        }

        public override string CommandDescription
        {
            get { return "Performs a measurement of color and texture."; }
        }

        #endregion

        /// <summary>
        /// create instance of command.
        /// </summary>
        /// <param name="instrument">the instrument instance that could fire the command.</param>
        public TakeMeasurementSpectroTextureCommand(BYKConnection instrument)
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

                // A failing probe also counts as manual activity and blocks the start.
                if (CommandHelper.ManualActivityInProgress(instrumentHandle))
                {
                    throw new Exception("Cannot initiate measurement, Please make sure there is no manual activity on the device.");
                }
                var cmd = new byte[] { 0xa3, 0x00 };
                NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, cmd);


                // check for valid results
                CommandHelper.CheckLastSpectroMeasurementError(instrumentHandle);
                // Both checks run before polling, so an error code from either part aborts the
                // run.
                CommandHelper.CheckLastCameraMeasurementError(instrumentHandle);

                // we need to verify that the spectro measurement is available.
                Result = CommandHelper.SpectroMeasurementAvailable(instrumentHandle) &&  CommandHelper.CameraMeasurementAvailable(instrumentHandle);

                // check for valid results
                CommandHelper.CheckLastSpectroMeasurementError(instrumentHandle);
                // Error codes set during polling surface here before the availability result is
                // judged.
                CommandHelper.CheckLastCameraMeasurementError(instrumentHandle);

                // only continue if we have valid results
                if(!Result)
                    throw new Exception("Spectro or Camera measurement error, no new measurement data available");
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
        /// True only when both the spectro and the camera flags were set.
        /// </summary>
        public bool Result { get; private set; }

        #endregion
    }
}
