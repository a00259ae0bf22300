using System;
using System.Diagnostics;
using AN.Drivers.LORVENEX.Commands.BYKmac;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.Common
{
    /// <summary>
    ///     This command will invoke a calibration on a black tile with the spectro-photometer (color and gloss).
    /// </summary>
    public sealed class CalibrateSpectroBlackCommand : CustomExecutionCommand, ICommandWithResult<bool>
    {
        /// <summary>
        ///     Gets the driver command.
        /// </summary>
        /// <value>
        ///     The driver command.
        /// </value>
        public override DriverCommand DriverCommand => DriverCommand.CalibrateSpectroBlack;

        /// <summary>
        ///     Gets the command description.
        /// </summary>
        /// <value>
        ///     The command description.
        /// </value>
        public override string CommandDescription => "Performs a calibration of the spectro (color) on the black trap.";

        /// <summary>
        ///     Initializes a new instance of the <see cref="CalibrateSpectroBlackCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument connection.</param>
        public CalibrateSpectroBlackCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        /// <summary>
        ///     Executes this instance.
        /// </summary>
        /// <exception cref="BYKCommandExecutionException">
        ///     An unexpected exception has occurred during the execution of the command on
        ///     the instrument. Read the inner exception details for more information.
        /// </exception>
        public override void Execute()
        {
            // The handle starts at 0 so the finally block can call Close even when Open throws
            // before assigning it.
            var instrumentHandle = 0;
            // The start ticks are taken before Open, so the logged duration covers open, command
            // and close.
            var diagnosticsTicks = DateTime.Now.Ticks;
            try
            {
                Open(ref instrumentHandle);

                // Calibration is refused while someone is operating the device, because a manual
                // action would interfere with the tile measurement.
                if (CommandHelper.ManualActivityInProgress(instrumentHandle))
                {
                    throw new Exception("Cannot initiate black calibration, Please make sure there is no manual activity on the device.");
                }

                // This triggers the black calibration with a fixed 50 trials, not CommandTrials.
                NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, new byte[] { 0xE3, 0x00 }, 50);

                // The error state is checked both after triggering and after the availability
                // query, so a failure in either step surfaces as an exception.
                CommandHelper.CheckLastSpectroMeasurementError(instrumentHandle);

                //Check the status of the measurement
                Result = CommandHelper.SpectroMeasurementAvailable(instrumentHandle);
                CommandHelper.CheckLastSpectroMeasurementError(instrumentHandle);

                // Missing new data counts as failure. A normal return therefore always leaves
                // Result true; false is only ever seen together with an exception.
                if (!Result)
                {
                    throw new Exception("Black calibration error, no new measurement data available");
                }
            }
            catch (BYKConnectionException bce)
            {
                // Connection errors are rethrown unwrapped so callers can tell them apart from
                // command failures.
                throw;
            }
            catch (Exception ex)
            {
                // All other failures, including the manual-activity refusal, are wrapped with this
                // command's DriverCommand.
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", ex);
            }
            finally
            {
                // Close runs on every path. If Close itself throws, its BYKConnectionException
                // replaces any exception already in flight.
                Close(instrumentHandle);
                Trace.WriteLine(
                    $"Command execution took: {new TimeSpan(DateTime.Now.Ticks - diagnosticsTicks).TotalSeconds} seconds");
            }
        }

        /// <summary>
        ///     Gets the result of the calibration. (True = Complete, bool false = Fail)
        /// </summary>
        /// <value>
        ///     The result.
        /// </value>
        public bool Result { get; private set; }
    }

    /// <summary>
    ///     This command will invoke a calibration with the spectro-photometer (color and gloss) on a white tile.
    /// </summary>
    public sealed class CalibrateSpectroWhiteCommand : CustomExecutionCommand, ICommandWithResult<bool>
    {
        /// <summary>
        ///     Gets the driver command.
        /// </summary>
        /// <value>
        ///     The driver command.
        /// </value>
        public override DriverCommand DriverCommand => DriverCommand.CalibrateSpectroWhite;

        /// <summary>
        ///     Gets the command description.
        /// </summary>
        /// <value>
        ///     The command description.
        /// </value>
        public override string CommandDescription => "Performs a calibration of the spectro (color) on a white tile.";

        /// <summary>
        ///     Initializes a new instance of the <see cref="CalibrateSpectroWhiteCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument connection.</param>
        public CalibrateSpectroWhiteCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        /// <summary>
        ///     Executes this instance.
        /// </summary>
        /// <exception cref="BYKCommandExecutionException">
        ///     An unexpected exception has occurred during the execution of the command on
        ///     the instrument. Read the inner exception details for more information.
        /// </exception>
        public override void Execute()
        {
            var instrumentHandle = 0;
            var diagnosticsTicks = DateTime.Now.Ticks;
            try
            {
                // Opening fails if another command still holds the shared connection.
                Open(ref instrumentHandle);

                // White calibration is refused during manual activity, for the same reason as the
                // black calibration.
                if (CommandHelper.ManualActivityInProgress(instrumentHandle))
                {
                    throw new Exception("Cannot initiate white calibration, Please make sure there is no manual activity on the device.");
                }

                // This triggers the white calibration with a fixed 50 trials.
                NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, new byte[] { 0xE4, 0x00 }, 50);

                CommandHelper.CheckLastSpectroMeasurementError(instrumentHandle);

                //Check the status of the measurement
                Result = CommandHelper.SpectroMeasurementAvailable(instrumentHandle);
                // The error state is checked again after the availability query, so an error
                // raised by that query is not missed.
                CommandHelper.CheckLastSpectroMeasurementError(instrumentHandle);

                // Missing new data is turned into an exception, so Result is true whenever Execute
                // returns normally.
                if (!Result)
                {
                    throw new Exception("White calibration error, no new measurement data available");
                }
            }
            catch (BYKConnectionException bce)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new BYKCommandExecutionException(DriverCommand, "An unexpected exception has occurred during the execution of the command on the instrument. Read the inner exception details for more information.", ex);
            }
            finally
            {
                // The connection is released on every path so the next command can open it.
                Close(instrumentHandle);
                Trace.WriteLine(
                    $"Command execution took: {new TimeSpan(DateTime.Now.Ticks - diagnosticsTicks).TotalSeconds} seconds");
            }
        }

        /// <summary>
        ///     Gets the result of the calibration (True = Complete, bool false = Fail)
        /// </summary>
        /// <value>
        ///     The result.
        /// </value>
        public bool Result { get; private set; }
    }
}
