/*
 * Exception that tags its message, and optionally an inner exception, with the DriverCommand
 * involved; the command is kept across serialization by writing it as an int under the key
 * "Command" and reading it back in the protected constructor.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Exceptions
{
    [Serializable]
    public class BYKCommandExecutionException: BYKException
    {
        public readonly DriverCommand Command;

        public BYKCommandExecutionException(DriverCommand command, string message) : base(message)
        {
            Command = command;
        }

        public BYKCommandExecutionException(DriverCommand command, string message, Exception ex): base(message, ex)
        {
            Command = command;
        }

        /// <summary>
        /// Used when deserializing; expects the "Command" entry that GetObjectData writes.
        /// </summary>
        protected BYKCommandExecutionException(SerializationInfo info, StreamingContext context):base(info,context)
        {
            Command = (DriverCommand)info.GetInt32("Command");
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // A null info is rejected before any value is written.
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            info.AddValue("Command", (int)Command);

            base.GetObjectData(info, context);
        }
    }
}
