/*
 * Reports a WorkList item whose name differs from the one expected at that position; the
 * three-argument constructor is internal to this assembly.
 */
using System;
using System.Runtime.Serialization;

namespace AN.Drivers.LORVENEX.Exceptions
{
    [Serializable]
    public class WorkListInvalidFormatException : WorkListException
    {
        /// <summary>
        /// The arguments do not line up with the placeholders in order: with expected "Name",
        /// actual "Foo" and index 2, the message reads: Expected named item "Name" at location 2
        /// but found "Foo".
        /// </summary>
        internal WorkListInvalidFormatException(string expected, string actual, int index) : base(string.Format("Expected named item \"{0}\" at location {1} but found \"{2}\"",expected, index, actual))
        {
        }

        protected WorkListInvalidFormatException(string message) : base(message)
        {
        }

        protected WorkListInvalidFormatException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected WorkListInvalidFormatException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
