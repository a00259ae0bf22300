/*
 * Base exception type shared by this driver's errors. Callers outside the assembly can catch it
 * but cannot construct it, because its message constructors are internal.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace AN.Drivers.Variable.Exceptions
{
    [Serializable]
    public class VariableException : Exception
    {
        internal VariableException(string message) : base(message)
        {
        }

        internal VariableException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization requires the caller to hold SerializationFormatter permission.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected VariableException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
