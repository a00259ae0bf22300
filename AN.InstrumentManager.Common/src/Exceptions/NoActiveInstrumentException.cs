/*
 * A distinct exception type with no extra state, built like Exception: empty, with a message, or
 * with a message and cause.
 */
using System;

namespace AN.InstrumentManager.Common.Exceptions
{
    public class NoActiveInstrumentException : Exception
    {
        public NoActiveInstrumentException() { }
        public NoActiveInstrumentException(string message) : base(message) { }
        public NoActiveInstrumentException(string message, Exception ex) : base(message, ex) { }
    }
}
