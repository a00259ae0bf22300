/*
 * Separate exception type with no extra fields; its three constructors forward to the matching
 * Exception constructors.
 */
using System;

namespace AN.InstrumentManager.Common.Exceptions
{
    public class SyncWorklistException : Exception
    {
        public SyncWorklistException() { }
        public SyncWorklistException(string message) : base(message) { }
        public SyncWorklistException(string message, Exception ex) : base(message, ex) { }
    }
}
