/*
 * Exception type derived from BYKException that holds no state of its own; each constructor passes
 * its message, inner exception or serialization data unchanged to the base.
 */
using System;
using System.Runtime.Serialization;

namespace AN.Drivers.LORVENEX.Exceptions
{
    [Serializable]
    public class BYKConnectionException : BYKException
    {
        public BYKConnectionException(string message) : base(message)
        {
            
        }

        public BYKConnectionException(string message, Exception ex) : base(message, ex)
        {
        }

        protected BYKConnectionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            
        }
    }
}
