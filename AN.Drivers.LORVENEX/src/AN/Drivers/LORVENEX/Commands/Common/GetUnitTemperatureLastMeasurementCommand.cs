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
    ///     This command will retrieve the unit temperature from the last unit temperature measurement done by the instrument.
    ///     If there is a human interaction with the instrument while this command is running, the command will fail.
    /// </summary>
    public sealed class GetUnitTemperatureLastMeasurementCommand : CustomExecutionCommand, ICommandWithResult<double>
    {
        /// <summary>
        ///     Gets the command description.
        /// </summary>
        /// <value>
        ///     The command description.
        /// </value>
        public override string CommandDescription => "Retrieves temperature of the unit or instrument from last reading.";

        /// <summary>
        ///     Gets the driver command.
        /// </summary>
        /// <value>
        ///     The driver command.
        /// </value>
        public override DriverCommand DriverCommand => DriverCommand.GetUnitTemperatureLastMeasurement;

        /// <summary>
        ///     Initializes a new instance of the <see cref="GetUnitTemperatureLastMeasurementCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument connection.</param>
        public GetUnitTemperatureLastMeasurementCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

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

                // This is refused during manual activity even though no measurement is triggered.
                if (CommandHelper.ManualActivityInProgress(instrumentHandle))
                {
                    throw new Exception("Cannot initiate command, Please make sure there is no manual activity on the device.");
                }

                // This returns the stored unit temperature from the last measurement without
                // measuring again.
                var commandResult = NativeWrapper.ExecuteFmtCommand(instrumentHandle, new byte[] { 0x92, 0x00 }, 50);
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
        ///     Sets the result.
        /// </summary>
        /// <param name="commandResult">The command result.</param>
        /// <exception cref="BYKCommandResultException">Error while parsing command result into object: " + commandResult;</exception>
        private void SetResult(string commandResult)
        {
            try
            {
                // Parsed with invariant culture, so a dot is the only accepted decimal separator.
                Result = Convert.ToDouble(commandResult, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        /// <summary>
        ///     Gets the result (value in celcius)
        /// </summary>
        /// <value>
        ///     The result.
        /// </value>
        public double Result { get; private set; }
    }
}
