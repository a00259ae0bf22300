/*
 * Reports a WorkList item that could not be read as a date time; code outside this assembly cannot
 * reach the index-and-value constructor because it is internal.
 */
using System;
using System.Runtime.Serialization;

namespace AN.Drivers.LORVENEX.Exceptions
{
    [Serializable]
    public class WorkListInvalidDateTimeFormatException : WorkListException
    {
        /// <summary>
        /// With actual "x" and index 4, the message reads: Item at location "4" is not a date time.
        /// Found x. The index is quoted but the found value is not.
        /// </summary>
        internal WorkListInvalidDateTimeFormatException(string actual, int index) : base(
            string.Format("Item at location \"{0}\" is not a date time. Found {1}", index, actual))
        {
        }

        protected WorkListInvalidDateTimeFormatException(string message) : base(message)
        {
        }

        protected WorkListInvalidDateTimeFormatException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected WorkListInvalidDateTimeFormatException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
