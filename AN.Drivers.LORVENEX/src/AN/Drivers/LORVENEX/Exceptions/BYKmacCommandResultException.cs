/*
 * Exception for a reply that could not be turned into a result object. GetInstrumentInfoCommand
 * and GetVersionInfoCommand throw it from SetResult, with the raw reply in the message.
 */
using System;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Exceptions
{
    public class BYKmacCommandResultException : BYKmacException
    {
        public readonly DriverCommand Command;

        public BYKmacCommandResultException(DriverCommand command, string message) : base(message)
        {
            Command = command;
        }

        public BYKmacCommandResultException(DriverCommand command, string message, Exception ex)
            : base(message, ex)
        {
            Command = command;
        }
    }
}
