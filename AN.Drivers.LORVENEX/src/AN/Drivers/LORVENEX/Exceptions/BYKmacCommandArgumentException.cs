/*
 * Exception for a rejected command argument; it records the driver command and the name of the
 * offending parameter along with the message.
 */
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Exceptions {
    public class BYKmacCommandArgumentException : BYKmacException
    {
        public readonly DriverCommand Command;
        public string ParameterName { get; private set; }

        public BYKmacCommandArgumentException(DriverCommand command, string paramName, string message) : base(message)
        {
            ParameterName = paramName;
            Command = command;
        }
    }
}
