/*
 * Reports a WorkList item that could not be read as an integer; the index-and-value constructor is
 * internal, and the others are protected for subclasses.
 */
using System;
using System.Runtime.Serialization;

namespace AN.Drivers.LORVENEX.Exceptions
{
    [Serializable]
    public class WorkListInvalidIntFormatException : WorkListException
    {
        /// <summary>
        /// With actual "7.5" and index 1, the message reads: Item at location "1" is not an
        /// integer. Found 7.5. The index is quoted and the value is not.
        /// </summary>
        internal WorkListInvalidIntFormatException(string actual, int index) : base(
            string.Format("Item at location \"{0}\" is not an integer. Found {1}", index, actual))
        {
        }

        protected WorkListInvalidIntFormatException(string message) : base(message)
        {
        }

        protected WorkListInvalidIntFormatException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected WorkListInvalidIntFormatException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
