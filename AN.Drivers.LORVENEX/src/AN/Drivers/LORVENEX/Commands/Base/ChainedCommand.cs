using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Exceptions;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace AN.Drivers.LORVENEX.Commands.Base
{
    /// <summary>
    /// Represents a chained command - which means that the command produces multiple results which need to be extracted. Each extracted command can produce a single result and an unique key is associated with it. This key than enables the callee to query the multiple results of the command based on the key.
    /// </summary>
    /// <typeparam name="T">Type of the key used to query the command results.</typeparam>
    public abstract class ChainedCommand<T> : BaseCommand
    {
        /// <summary>
        /// Gets the command objects.
        /// </summary>
        /// <returns></returns>
        protected abstract IEnumerable<CommandObject<T>> GetCommandObjects();

        /// <summary>
        /// Method invoked for each extracted command when the chained command is executed.
        /// </summary>
        /// <param name="key">The unique key representing the command being executed.</param>
        /// <param name="commandResult">The result of the command being executed.</param>
        protected abstract void SetResult(T key, string commandResult);

        /// <summary>
        /// Initializes a new instance of the <see cref="ChainedCommand&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="connection">Reference to the instance of <see cref="BYKConnection"/> to be used for the command execution.</param>
        /// <param name="trials">Number of command execution trials.</param>
        protected ChainedCommand(BYKConnection connection, int trials  = 50) : base(connection, trials)
        {
        }

        /// <summary>
        /// Executes the command based on the driver's inner data.
        /// </summary>
        public override void Execute()
        {
            // Stays 0 if Open throws, and Close in the finally block still runs with that value.
            var connectionHandle = 0;
            // Taken before Open, so the logged duration covers connecting, every chained command,
            // and closing.
            var beginTicks = DateTime.Now.Ticks;

            try
            {
                ///////////////////////////////////////////
                // Extract the command from the connection
                ///////////////////////////////////////////
                Open(ref connectionHandle);
                ///////////////////////////////////////////
                var commandObjects = GetCommandObjects();

                // All commands share one open handle and run in enumeration order. If the sequence
                // is lazy, its own exceptions surface here and get wrapped. An empty sequence
                // opens and closes without ever calling SetResult.
                foreach (var commandObject in commandObjects)
                {
                    // Each command gets its own CommandTrials budget, so the number of native
                    // trials can grow with the number of keys.
                    var result = NativeWrapper.ExecuteFmtCommand(connectionHandle, commandObject.Command, CommandTrials);
                    // Results are handed over one by one. If a later command throws, the keys
                    // already set keep their values and the remaining keys are never run. With a
                    // duplicate key, SetResult is called again for it.
                    SetResult(commandObject.Key, result);
                }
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
                // This clause must follow the connection-exception catch. Exceptions thrown by
                // SetResult in a subclass are also wrapped here with DriverCommand.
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
