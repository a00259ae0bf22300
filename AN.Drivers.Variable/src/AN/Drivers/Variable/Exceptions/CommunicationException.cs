/*
 * Exception for communication failures that writes its message, and any inner exception, to Trace
 * as an error when it is constructed.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace AN.Drivers.Variable.Exceptions
{
    /// <inheritdoc />
    [Serializable]
    public class CommunicationException : VariableException
    { /// <inheritdoc />
        /// <summary>
        /// The parameterless constructor passes an empty message and writes nothing to Trace.
        /// </summary>
        public CommunicationException() : base(string.Empty)
        {
        }

        /// <inheritdoc />
        public CommunicationException(string message)
            : base(message)
        {
            Trace.TraceError(message);
        }

        /// <inheritdoc />
        public CommunicationException(string message, Exception inner)
            : base(message, inner)
        {
            // The inner exception is logged through ToString, which includes its type, message and
            // stack trace.
            Trace.TraceError(message);
            Trace.TraceError(inner.ToString());
        }

        /// <inheritdoc />
        protected CommunicationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
