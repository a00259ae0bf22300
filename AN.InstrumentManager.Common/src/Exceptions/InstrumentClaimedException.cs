/*
 * Its own exception type, so catch blocks can single it out; the constructors just pass message
 * and inner exception to Exception.
 */
using System;

namespace AN.InstrumentManager.Common.Exceptions
{
    public class InstrumentClaimedException : Exception
    {
        public InstrumentClaimedException() { }
        public InstrumentClaimedException(string message) : base(message) { }
        public InstrumentClaimedException(string message, Exception ex) : base(message, ex) { }
    }
}
