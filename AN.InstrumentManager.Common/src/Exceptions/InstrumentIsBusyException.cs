/*
 * A catchable exception type with no extra data; the constructors take nothing, a message, or a
 * message plus an inner exception.
 */
using System;

namespace AN.InstrumentManager.Common.Exceptions
{
    public class InstrumentIsBusyException : Exception
    {
        public InstrumentIsBusyException() { }
        public InstrumentIsBusyException(string message) : base(message) { }
        public InstrumentIsBusyException(string message, Exception ex) : base(message, ex) { }
    }
}
