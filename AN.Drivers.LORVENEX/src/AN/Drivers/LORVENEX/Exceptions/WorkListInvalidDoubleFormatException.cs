/*
 * Reports a WorkList item that could not be read as a double; only code in this assembly can use
 * the index-and-value constructor.
 */
using System;
using System.Runtime.Serialization;

namespace AN.Drivers.LORVENEX.Exceptions
{
    [Serializable]
    public class WorkListInvalidDoubleFormatException : WorkListException
    {
        /// <summary>
        /// With actual "1,2" and index 3, the message reads: Item at location "3" is not a double.
        /// Found 1,2. A null actual prints as nothing after "Found".
        /// </summary>
        internal WorkListInvalidDoubleFormatException(string actual, int index) : base(
            string.Format("Item at location \"{0}\" is not a double. Found {1}", index, actual))
        {
        }

        protected WorkListInvalidDoubleFormatException(string message) : base(message)
        {
        }

        protected WorkListInvalidDoubleFormatException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected WorkListInvalidDoubleFormatException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
