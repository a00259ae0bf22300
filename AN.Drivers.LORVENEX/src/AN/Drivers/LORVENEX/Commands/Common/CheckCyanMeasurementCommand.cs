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
    ///     This command will measure the cyan reference using the spectro-photometer (color and gloss).
    /// </summary>
    public sealed class CheckCyanMeasurementCommand : CustomExecutionCommand, ICommandWithResult<bool>
    {
        /// <summary>
        ///     Gets the driver command.
        /// </summary>
        /// <value>
        ///     The driver command.
        /// </value>
        public override DriverCommand DriverCommand => DriverCommand.CheckCyanMeasurement;

        /// <summary>
        ///     Gets the command description.
        /// </summary>
        /// <value>
        ///     The command description.
        /// </value>
        public override string CommandDescription => "Performs a measurement on the cyan tile and compares it against the cyan reference stored on the device.";

        /// <summary>
        ///     Initializes a new instance of the <see cref="CheckCyanMeasurementCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument connection.</param>
        public CheckCyanMeasurementCommand(BYKConnection instrument)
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

                // The check is refused during manual activity, because the tile must stay under
                // the instrument.
                if (CommandHelper.ManualActivityInProgress(instrumentHandle))
                {
                    throw new Exception("Cannot initiate cyan measurement, Please make sure there is no manual activity on the device.");
                }

                // This starts the cyan measurement. The comparison result is read afterwards, in a
                // separate call.
                NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, new byte[] { 0xFA, 0x00 }, 50);

                // A cyan-specific error check runs before the result is read, so a failed
                // measurement is not reported as a comparison outcome.
                CommandHelper.CheckLastSpectroMeasurementErrorCyan(instrumentHandle);

                // The reply is expected to be a single number, passed on as text.
                var commandResult = NativeWrapper.ExecuteFmtCommand(instrumentHandle, new byte[] { 0x03, 0x01, 0x00 }, 50);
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
                // The connection is released on every path; a Close failure replaces any pending
                // exception.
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
                // The text is parsed as a byte and any nonzero value counts as true: "1" gives
                // true, "0" gives false. Text such as "true" or a value above 255 throws and is
                // wrapped below.
                Result = Convert.ToBoolean(Convert.ToByte(commandResult));
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        /// <summary>
        ///     Gets the result of the cyan measurement (False = Measurement Failed / True = Measurement Success)
        /// </summary>
        /// <value>
        ///     The result.
        /// </value>
        public bool Result { get; private set; }
    }
}
