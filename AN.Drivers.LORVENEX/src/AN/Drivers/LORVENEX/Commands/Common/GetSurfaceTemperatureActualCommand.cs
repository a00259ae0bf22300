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
    ///     This command will invoke a temperature measurement with the DSCI module. If there is a human interaction with the
    ///     instrument while this command is running, the command will fail.
    /// </summary>
    public sealed class GetSurfaceTemperatureActualCommand : CustomExecutionCommand, ICommandWithResult<double>
    {
        /// <summary>
        ///     Gets the command description.
        /// </summary>
        /// <value>
        ///     The command description.
        /// </value>
        public override string CommandDescription => "Measures and returns the actual surface temperature in degrees celcius.";

        /// <summary>
        ///     Gets the driver command.
        /// </summary>
        /// <value>
        ///     The driver command.
        /// </value>
        public override DriverCommand DriverCommand => DriverCommand.GetSurfaceTemperatureActual;

        /// <summary>
        ///     Initializes a new instance of the <see cref="GetSurfaceTemperatureActualCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument connection.</param>
        public GetSurfaceTemperatureActualCommand(BYKConnection instrument)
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

                // Manual activity makes the command fail before any measurement is started.
                if (CommandHelper.ManualActivityInProgress(instrumentHandle))
                {
                    throw new Exception("Cannot initiate command, Please make sure there is no manual activity on the device.");
                }

                // This starts a new surface temperature measurement and retries up to
                // CommandTrials times. It must run before the read below, or the read returns an
                // older value.
                NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, new byte[] { 0x31, 0x00 }, CommandTrials);

                // This reads the temperature, which comes back as text.
                var commandResult = NativeWrapper.ExecuteFmtCommand(instrumentHandle, new byte[] { 0x28, 0x00 }, 50);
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
                // The connection is released on every path, even if the read or parse fails.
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
                // Invariant culture makes "23.5" parse with a dot decimal separator on any machine
                // locale; a comma-formatted value fails and is wrapped.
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
        ///     The result of the surface temperature actual reading.
        /// </value>
        public double Result { get; private set; }
    }
}
