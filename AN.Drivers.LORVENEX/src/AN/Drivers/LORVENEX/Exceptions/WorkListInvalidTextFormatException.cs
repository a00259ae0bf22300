/*
 * Reports a WorkList item that was expected to be a quoted string but was not; the index-and-value
 * constructor is internal to this assembly.
 */
using System;
using System.Runtime.Serialization;

namespace AN.Drivers.LORVENEX.Exceptions
{
    [Serializable]
    public class WorkListInvalidTextFormatException : WorkListException
    {
        /// <summary>
        /// With actual abc and index 0, the message reads: Item at location "0" is not a quoted
        /// string. Found abc. The value is shown exactly as found, without added quotes.
        /// </summary>
        internal WorkListInvalidTextFormatException(string actual, int index) : base(
            string.Format("Item at location \"{0}\" is not a quoted string. Found {1}", index, actual))
        {
        }

        protected WorkListInvalidTextFormatException(string message) : base(message)
        {
        }

        protected WorkListInvalidTextFormatException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected WorkListInvalidTextFormatException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
