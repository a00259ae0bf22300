/*
 * BYKException subtype that carries only a message and an optional inner exception; because it is
 * [Serializable] and has the serialization constructor, it can be stored and rebuilt like
 * Exception.
 */
using System;
using System.Runtime.Serialization;

namespace AN.Drivers.LORVENEX.Exceptions
{
    [Serializable]
    public class BYKmacInstrumentException : BYKException
    {
        public BYKmacInstrumentException(string message) : base(message)
        {
            
        }

        public BYKmacInstrumentException(string message, Exception ex) : base(message, ex)
        {
        }

        protected BYKmacInstrumentException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            
        }
    }
}
