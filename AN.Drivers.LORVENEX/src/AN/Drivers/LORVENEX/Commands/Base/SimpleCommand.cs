using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Exceptions;
using System;
using System.Diagnostics;

namespace AN.Drivers.LORVENEX.Commands.Base
{
    /// <summary>
    /// Represents a simple command that returns a simple predefined result when it is executed.
    /// </summary>
    public abstract class SimpleCommand : BaseCommand, ICommandWithResult<bool>
    {
        /// <summary>
        /// Gets the command object.
        /// </summary>
        /// <returns></returns>
        protected abstract byte[] GetCommandObject();

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleCommand"/> class.
        /// </summary>
        /// <param name="connection">Reference to the instance of <see cref="BYKConnection"/> to be used for the command execution.</param>
        /// <param name="trials">Number of command execution trials.</param>
        protected SimpleCommand(BYKConnection connection, int trials = 50) : base(connection, trials)
        {
        }

        /// <summary>
        /// Executes the command based on the driver's inner data.
        /// </summary>
        public override void Execute()
        {
            // Starts at 0 so that the finally block always has a handle to pass to Close, even
            // when Open throws before assigning one.
            var connectionHandle = 0;
            // Taken before Open, so the logged time includes connecting and closing. A tick is 100
            // ns, so a difference of 25,000,000 ticks logs as 2.5 seconds.
            var beginTicks = DateTime.Now.Ticks;

            try
            {
                ///////////////////////////////////////////
                // Extract the command from the connection
                ///////////////////////////////////////////
                Open(ref connectionHandle);
                ///////////////////////////////////////////
                var commandObject = GetCommandObject();
                // The trial count goes to the native call, and Execute itself makes only one
                // attempt.
                NativeWrapper.ExecuteSimpleFmtCommand(connectionHandle, commandObject, CommandTrials);
                // Set only after the native call returns. On a throw, Result keeps its previous
                // value, which is false on a new instance.
                Result = true;
                Trace.WriteLine(string.Format("Command execution took: {0} seconds",
                                              new TimeSpan(DateTime.Now.Ticks - beginTicks).TotalSeconds));
            }
            catch (BYKConnectionException)
            {
                // This is not really an command exception,
                // so rather let the connection exception
                // than being wrapped into a command exception
                throw;
            }
            catch (Exception ex)
            {
                // This clause must stay after the connection-exception catch, or connection errors
                // would be wrapped too. Failures from GetCommandObject are wrapped here as well.
                throw new BYKCommandExecutionException(
                    DriverCommand, 
                    "An unexpected exception has " +
                    "occurred during the execution of the " +
                    "command on the instrument. " +
                    "Read the inner exception details " +
                    "for more information.", 
                    ex);
            }
            finally
            {
                ///////////////////////////////////////////
                // Close the command
                ///////////////////////////////////////////
                Close(connectionHandle);
                ///////////////////////////////////////////
                Trace.WriteLine(string.Format("Command execution took: {0} seconds", 
                                              new TimeSpan(DateTime.Now.Ticks - beginTicks).TotalSeconds));
            }
        }

        /// <summary>
        /// Gets a simple result expected when the command has finished.
        /// </summary>
        /// <value>The result.</value>
        public bool Result { get; set; }
    }
}
