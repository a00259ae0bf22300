/*
 * Abstract root for the BYK exceptions, so one catch of BYKException covers every type derived
 * from it; its constructors are protected and only forward to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace AN.Drivers.LORVENEX.Exceptions
{
    [Serializable]
    public abstract class BYKException : Exception
    {
        protected BYKException(string message) : base(message)
        {
        }

        protected BYKException(string message, Exception ex) : base(message, ex)
        {
        }

        protected BYKException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
