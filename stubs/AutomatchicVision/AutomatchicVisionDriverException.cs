// Stand-in for the AMV instrument SDK, which can't be had here: a simulated instrument that
// runs in-process (see SimulatedInstrument). This file: the SDK's base exception.
using System;

namespace ColorResearch.Drivers.AutomatchicVision
{
    public class AutomatchicVisionDriverException : Exception
    {
        /// <summary>
        /// Error code -1: the driver was disposed.
        /// </summary>
        public AutomatchicVisionDriverException(int errorCode)
            : this(errorCode, errorCode == -1 ? "AutomatchicVision driver disposed" : "AutomatchicVision driver error " + errorCode)
        {
        }

        protected AutomatchicVisionDriverException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }

        public string ErrorMessage => Message;
    }
}
