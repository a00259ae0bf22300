/*
 * Event data reporting the outcome of one command run on a connection: the command's name and any
 * exception it raised.
 */
using System;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable.EventArgs
{
    /// <summary>
    /// Exception stays null when the command succeeded.
    /// </summary>
    public class CommandExecutionEventArgs : InstrumentEventArgs
    {
        /// <summary>
        /// Holds the commandName string as passed in.
        /// </summary>
        public string Command { get; }
        public Exception Exception { get; }

        public CommandExecutionEventArgs(IVariableConnection connection, string commandName, Exception exception = null) : base(connection)
        {
            this.Command = commandName;
            this.Exception = exception;
        }
    }
}
