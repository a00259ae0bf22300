using System;

namespace AN.Drivers.LORVENEX.EventArgs
{
    /// <summary>
    /// <see cref="System.EventArgs"/> used for commands.
    /// </summary>
    public class CommandExecutionEventArgs : InstrumentEventArgs
    {

        /// <summary>
        /// Exception is null for the started and finished notifications and is set only when a
        /// command failed.
        /// </summary>
        public CommandExecutionEventArgs(BYKConnection connection, string commandName, Exception exception = null) : base(connection)
        {
            Command = commandName;
            Exception = exception;
        }

        /// <summary>
        /// Gets name of the command.
        /// </summary>
        public string Command { get; private set; }

        /// <summary>
        /// Gets Exception that occured when the command could indeed not be executed.
        /// </summary>
        public Exception Exception { get; private set; }
    }
}
