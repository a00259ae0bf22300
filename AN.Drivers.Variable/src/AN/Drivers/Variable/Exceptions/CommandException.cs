/*
 * Exception for a failed driver command that records which DriverCommand failed and keeps it
 * across serialization. The internal constructors set the command, with or without an inner
 * exception. GetObjectData adds the command and then calls the base, while the protected
 * constructor lets the base restore its state first and then reads the command back.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using AN.Drivers.Variable.Enums;

namespace AN.Drivers.Variable.Exceptions
{
    /// <summary>
    /// Carries the failing command across serialization under the key
    /// "CommandException.DriverCommand"; the key must match in both the constructor and
    /// GetObjectData.
    /// </summary>
    [Serializable]
    public class CommandException : VariableException      
    {
        /// <summary>
        /// The public setter lets handlers change the command after construction, and GetObjectData
        /// serializes whatever value it holds at that point.
        /// </summary>
        public DriverCommand DriverCommand { get; set; }

        internal CommandException(string message, DriverCommand command) : base(message)
        {
            this.DriverCommand = command;
        }

        internal CommandException(string message, DriverCommand command, Exception inner) : base(message, inner)
        {
            this.DriverCommand = command;
        }

        /// <summary>
        /// Deserialization constructor; it restores what GetObjectData stored.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected CommandException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // GetValue throws SerializationException if the key is absent, so data written without
            // this key cannot be read back.
            this.DriverCommand = (DriverCommand)info.GetValue("CommandException.DriverCommand", typeof(DriverCommand));
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            info.AddValue("CommandException.DriverCommand", DriverCommand);

            base.GetObjectData(info, context);
        }
    }
}
