/*
 * Exception raised by the connector, carrying a numeric error code where one is set.
 */
using System;

namespace RENNEDOR.V7500.Driver
{
    public class RENNEDORException : Exception
    {
        public int ErrorCode { get; set; }

        public RENNEDORException(string message) : base(message)
        { }
    }
}
