/*
 * Exception that tags its message, and optionally an inner exception, with the DriverCommand
 * involved, following the same serialization pattern as the other command exceptions.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Exceptions
{
    [Serializable]
    public class BYKCommandResultException: BYKException
    {
        public readonly DriverCommand Command;

        public BYKCommandResultException(DriverCommand command, string message) : base(message)
        {
            Command = command;
        }

        public BYKCommandResultException(DriverCommand command, string message, Exception ex): base(message, ex)
        {
            Command = command;
        }

        protected BYKCommandResultException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Command = (DriverCommand)info.GetInt32("Command");
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            // The enum is stored as a plain int and cast back in the protected constructor, so
            // enum member values must match between the writing and the reading side.
            info.AddValue("Command", (int)Command);

            base.GetObjectData(info, context);
        }
    }
}
