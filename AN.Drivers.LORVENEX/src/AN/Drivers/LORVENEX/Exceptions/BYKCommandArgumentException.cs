/*
 * Exception for a bad argument to a driver command, recording the DriverCommand and the parameter
 * name; both survive serialization through a matching protected constructor and GetObjectData
 * pair.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Exceptions
{
    [Serializable]
    public class BYKCommandArgumentException : BYKException
    {
        public readonly DriverCommand Command;
        public string ParameterName { get; private set; }

        public BYKCommandArgumentException(DriverCommand command, string paramName, string message) : base(message)
        {
            ParameterName = paramName;
            Command = command;
        }

        public BYKCommandArgumentException(DriverCommand command, string paramName, string message, Exception innerException) : base(message, innerException)
        {
            ParameterName = paramName;
            Command = command;
        }

        /// <summary>
        /// Reads back the two extra members by the keys GetObjectData writes; Command was stored as
        /// an int, so it is cast back to the enum, and a missing key makes deserialization throw.
        /// </summary>
        protected BYKCommandArgumentException(SerializationInfo info, StreamingContext context): base(info, context)
        {
            ParameterName = info.GetString("ParameterName");
            Command = (DriverCommand)info.GetInt32("Command");
        }

        /// <summary>
        /// Requires serialization-formatter permission from callers before the object's data can be
        /// extracted.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            // Extra values go in before the base call, which adds the message and inner exception.
            info.AddValue("ParameterName", ParameterName);
            info.AddValue("Command", (int)Command);

            base.GetObjectData(info, context);
        }
    }
}
