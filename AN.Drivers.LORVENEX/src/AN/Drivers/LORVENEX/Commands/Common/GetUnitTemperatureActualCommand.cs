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
    ///     This command will invoke a temperature measurement with the instrument board. If there is a human interaction with
    ///     the instrument while this command is running, the command will fail.
    /// </summary>
    public sealed class GetUnitTemperatureActualCommand : CustomExecutionCommand, ICommandWithResult<double>
    {
        /// <summary>
        ///     Gets the command description.
        /// </summary>
        /// <value>
        ///     The command description.
        /// </value>
        public override string CommandDescription => "Measure and retrieve the actual the unit temperature in degrees celcius.";

        /// <summary>
        ///     Gets the driver command.
        /// </summary>
        /// <value>
        ///     The driver command.
        /// </value>
        public override DriverCommand DriverCommand => DriverCommand.GetUnitTemperatureActual;

        /// <summary>
        ///     Initializes a new instance of the <see cref="GetUnitTemperatureActualCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument connection.</param>
        public GetUnitTemperatureActualCommand(BYKConnection instrument)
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

                // Manual activity makes the command fail before the unit measurement is started.
                if (CommandHelper.ManualActivityInProgress(instrumentHandle))
                {
                    throw new Exception("Cannot initiate command, Please make sure there is no manual activity on the device.");
                }

                // This starts a unit temperature measurement with CommandTrials retries. It has to
                // precede the read so that the read returns the new value.
                NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, new byte[] { 0x30, 0x00 }, CommandTrials);

                // This reads the unit temperature just measured, as text.
                var commandResult = NativeWrapper.ExecuteFmtCommand(instrumentHandle, new byte[] { 0x27, 0x00 }, 50);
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
                // Invariant culture: "31.25" parses as 31.25 on any machine locale.
                Result = Convert.ToDouble(commandResult, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        /// <summary>
        ///     Gets the result.
        /// </summary>
        /// <value>
        ///     The result of the unit temperature actual reading.
        /// </value>
        public double Result { get; private set; }
    }
}
