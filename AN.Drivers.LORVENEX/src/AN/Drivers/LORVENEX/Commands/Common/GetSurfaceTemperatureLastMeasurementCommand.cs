using System;
using System.Diagnostics;
using System.Globalization;
using AN.Drivers.LORVENEX.Commands.BYKmac;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.Common
{
    /// <summary>
    ///     This command will retrieve the last measured surface temperature done by the DSCI module. If there is a human
    ///     interaction with the instrument while this command is running, the command will fail.
    /// </summary>
    public sealed class GetSurfaceTemperatureLastMeasurementCommand : CustomExecutionCommand, ICommandWithResult<double>
    {
        /// <summary>
        ///     Gets the command description.
        /// </summary>
        /// <value>
        ///     The command description.
        /// </value>
        public override string CommandDescription => "Retrieves temperature of the unit or instrument of the last reading.";

        /// <summary>
        ///     Gets the driver command.
        /// </summary>
        /// <value>
        ///     The driver command.
        /// </value>
        public override DriverCommand DriverCommand => DriverCommand.GetSurfaceTemperatureLastMeasurement;

        /// <summary>
        ///     Executes the command on the instrument.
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
                Open(ref instrumentHandle);

                // This is refused during manual activity even though it only reads a stored value.
                if (CommandHelper.ManualActivityInProgress(instrumentHandle))
                {
                    throw new Exception("Cannot initiate command, Please make sure there is no manual activity on the device.");
                }

                // This reads the value stored from the last measurement without triggering a new
                // one, so it may be stale.
                var commandResult = NativeWrapper.ExecuteFmtCommand(instrumentHandle, new byte[] { 0x93, 0x00 }, 50);
                SetResult(commandResult);
                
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
                // The connection is released on every path.
                Close(instrumentHandle);
                Trace.WriteLine(
                    $"Command execution took: {new TimeSpan(DateTime.Now.Ticks - diagnosticsTicks).TotalSeconds} seconds");
            }
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="GetSurfaceTemperatureLastMeasurementCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument connection.</param>
        public GetSurfaceTemperatureLastMeasurementCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        /// <summary>
        ///     Sets the result.
        /// </summary>
        /// <param name="commandResult">The command result.</param>
        /// <exception cref="BYKCommandResultException">Error while parsing command result into object: " + commandResult;</exception>
        private void SetResult(string commandResult)
        {
            try
            {
                // Parsed with invariant culture, so the decimal separator must be a dot regardless
                // of locale.
                Result = Convert.ToDouble(commandResult, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        /// <summary>
        ///     Gets the last surface measurement temperature.
        /// </summary>
        /// <value>
        ///     The Temperature.
        /// </value>
        public double Result { get; private set; }
    }
}
