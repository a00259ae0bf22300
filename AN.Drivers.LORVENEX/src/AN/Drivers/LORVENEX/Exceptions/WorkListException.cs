/*
 * Abstract root for the WorkList format exceptions, so one catch of WorkListException covers each
 * of them; it derives directly from Exception, so a catch of BYKException does not catch it.
 */
using System;
using System.Runtime.Serialization;

namespace AN.Drivers.LORVENEX.Exceptions
{
    [Serializable]
    public abstract class WorkListException : Exception
    {
        protected WorkListException(string message) : base(message)
        {
        }

        protected WorkListException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected WorkListException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
