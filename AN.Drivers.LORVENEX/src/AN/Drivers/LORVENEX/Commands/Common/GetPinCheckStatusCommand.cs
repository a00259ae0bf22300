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
    ///     This command will retrieve the pin status of the device before performing a measurement, if enabled this command will
    ///     use the Pincontrol stored flag on the device.
    /// </summary>
    public sealed class GetPinCheckStatusCommand : CustomExecutionCommand, ICommandWithResult<bool>
    {
        /// <summary>
        ///     Gets the command description.
        /// </summary>
        /// <value>
        ///     The command description.
        /// </value>
        public override string CommandDescription => "Retrieves the actual status of the pins.";

        /// <summary>
        ///     Gets the driver command.
        /// </summary>
        /// <value>
        ///     The driver command.
        /// </value>
        public override DriverCommand DriverCommand => DriverCommand.GetPincheckStatus;

        /// <summary>
        ///     Initializes a new instance of the <see cref="GetPinCheckStatusCommand" /> class.
        /// </summary>
        /// <param name="instrument">The instrument connection.</param>
        public GetPinCheckStatusCommand(BYKConnection instrument)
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

                // The pin status is not read while someone operates the device.
                if (CommandHelper.ManualActivityInProgress(instrumentHandle))
                {
                    throw new Exception("Cannot initiate command, Please make sure there is no manual activity on the device.");
                }

                // This single query returns the pin state as a numeric string; no measurement is
                // triggered first.
                var commandResult = NativeWrapper.ExecuteFmtCommand(instrumentHandle, new byte[] { 0x25, 0x00 }, 50);
                SetResult(commandResult);
                
            }
            catch (BYKConnectionException bce)
            {
                // Connection errors pass through unwrapped.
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
        ///     Sets the result of the Pin Check validation.
        /// </summary>
        /// <param name="commandResult">The command result.</param>
        /// <exception cref="BYKCommandResultException">Error while parsing command result into object: " + commandResult;</exception>
        private void SetResult(string commandResult)
        {
            try
            {
                // Only numbers from 0 to 255 parse; 0 means the pins have errors and any other
                // value means the check passed.
                Result = Convert.ToBoolean(Convert.ToByte(commandResult));
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        /// <summary>
        ///     Gets the result of the Pin Check validation. ( False  = Pins have errors, True = Pin checkpassed )
        /// </summary>
        /// <value>
        ///     The result.
        /// </value>
        public bool Result { get; private set; }
    }
}
