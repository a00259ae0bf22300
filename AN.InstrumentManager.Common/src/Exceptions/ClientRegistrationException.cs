/*
 * A separate exception type that callers can catch on its own; it adds only the three standard
 * constructors.
 */
using System;

namespace AN.InstrumentManager.Common.Exceptions
{
    public class ClientRegistrationException : Exception
    {
        public ClientRegistrationException() { }
        public ClientRegistrationException(string message) : base(message) { }
        public ClientRegistrationException(string message, Exception ex) : base(message, ex) { }
    }
}
