/*
 * Concrete BYKException subtype with no extra fields; the public constructors take a message and
 * an optional inner exception, and the protected one restores a serialized instance.
 */
using System;
using System.Runtime.Serialization;

namespace AN.Drivers.LORVENEX.Exceptions
{
    [Serializable]
    public class BYKmacInitializationException : BYKException
    {
        public BYKmacInitializationException(string message) : base(message)
        {
        }

        public BYKmacInitializationException(string message, Exception ex) : base(message, ex)
        {
        }

        protected BYKmacInitializationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
