/*
 * Exception for a command that failed while executing. It records the driver command, and the
 * second constructor can also wrap the underlying exception as its inner exception.
 */
using System;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Exceptions
{
    public class BYKmacCommandExecutionException : BYKmacException
    {
        public readonly DriverCommand Command;

        public BYKmacCommandExecutionException(DriverCommand command, string message) : base(message)
        {
            Command = command;
        }

        public BYKmacCommandExecutionException(DriverCommand command, string message, Exception ex)
            : base(message, ex)
        {
            Command = command;
        }
    }
}
