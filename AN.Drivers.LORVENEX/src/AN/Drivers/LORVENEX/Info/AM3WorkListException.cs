using System;


namespace AN.Drivers.LORVENEX.Info
{
    /// <summary>
    /// Base Exception for worklist deserialization, subclassed from Exception
    /// </summary>
    public abstract class WorkListException : Exception
    {
        /// <summary>
        /// Internal constructors mean only this assembly can raise these exceptions, while callers
        /// can still catch the public base type.
        /// </summary>
        internal WorkListException(string message) : base(message) { }
    }

    /// <summary>
    /// A worklist item is not a valid string
    /// </summary>
    public class WorkListInvalidFormatException : WorkListException
    {
        /// <summary>
        /// The arguments are reordered for the message: index is placeholder {1}, so ("Name", "X",
        /// 3) gives Expected named item "Name" at location 3 but found "X".
        /// </summary>
        internal WorkListInvalidFormatException(string expected, string actual, int index)
            : base(string.Format("Expected named item \"{0}\" at location {1} but found \"{2}\"", expected, index, actual)) { }
    }

    /// <summary>
    /// A worklist item is not a quoted string type as expected
    /// </summary>
    public class WorkListInvalidTextFormatException : WorkListException
    {
        /// <summary>
        /// The index is quoted in the message and the found value is not, which is the reverse of
        /// the named-item message.
        /// </summary>
        internal WorkListInvalidTextFormatException(string actual, int index)
            : base(string.Format("Item at location \"{0}\" is not a quoted string. Found {1}", index, actual))
        {
        }
    }

    /// <summary>
    /// A worklist item is not a double type as expected
    /// </summary>
    public class WorkListInvalidDoubleFormatException : WorkListException
    {
        internal WorkListInvalidDoubleFormatException(string actual, int index)
            : base(string.Format("Item at location \"{0}\" is not a double. Found {1}", index, actual))
        {
        }
    }

    /// <summary>
    /// A worklist item is not an int type as expected
    /// </summary>
    public class WorkListInvalidIntFormatException : WorkListException
    {
        internal WorkListInvalidIntFormatException(string actual, int index)
            : base(string.Format("Item at location \"{0}\" is not an integer. Found {1}", index, actual))
        {
        }
    }

    /// <summary>
    /// A worklist item is not a datetime type as expected
    /// </summary>
    public class WorkListInvalidDateTimeFormatException : WorkListException
    {
        internal WorkListInvalidDateTimeFormatException(string actual, int index)
            : base(string.Format("Item at location \"{0}\" is not a date time. Found {1}", index, actual))
        {
        }
    }
}
