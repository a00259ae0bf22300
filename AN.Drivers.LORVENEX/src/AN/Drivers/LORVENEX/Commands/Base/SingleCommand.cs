using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Exceptions;
using System;
using System.Diagnostics;

namespace AN.Drivers.LORVENEX.Commands.Base
{
    /// <summary>
    /// Represents a single command that produces a single result.
    /// </summary>
    public abstract class SingleCommand : BaseCommand
    {
        /// <summary>
        /// Gets the command object.
        /// </summary>
        /// <returns></returns>
        protected abstract byte[] GetCommandObject();

        /// <summary>
        /// Method invoked when the command is executed and produces a result.
        /// </summary>
        /// <param name="commandResult">The result of the command being executed.</param>
        protected abstract void SetResult(string commandResult);

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleCommand"/> class.
        /// </summary>
        /// <param name="connection">Reference to the instance of <see cref="BYKConnection"/> to be used for the command execution.</param>
        /// <param name="trials">Number of command execution trials.</param>
        protected SingleCommand(BYKConnection connection, int trials  = 50) : base(connection, trials)
        {
        }

        /// <summary>
        /// Executes the command based on the driver's inner data.
        /// </summary>
        public override void Execute()
        {
            // Stays 0 if Open throws, and Close in the finally block is still called with that
            // value.
            var connectionHandle = 0;
            // Taken before Open, so the logged duration includes connecting and closing as well as
            // the exchange. A tick is 100 ns.
            var beginTicks = DateTime.Now.Ticks;

            try
            {
                ///////////////////////////////////////////
                // Extract the command from the connection
                ///////////////////////////////////////////
                Open(ref connectionHandle);
                ///////////////////////////////////////////
                var commandObject = GetCommandObject();
                // The trial count is passed to the native call, and this method does not loop or
                // retry by itself.
                var result = NativeWrapper.ExecuteFmtCommand(connectionHandle, commandObject,
                    CommandTrials);
                // Runs inside the try block, so an exception raised while the subclass parses the
                // result text is wrapped as a command error. The one exception to this is a
                // BYKConnectionException.
                SetResult(result);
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
                // The order of the catch clauses matters here. The specific connection exception
                // must come before Exception, or it would be wrapped too.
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
    }
}
