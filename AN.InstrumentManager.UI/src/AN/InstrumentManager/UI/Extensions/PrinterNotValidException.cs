using System;

namespace AN.InstrumentManager.UI.Extensions
{
    /// <summary>
    /// Thrown when the chosen printer is not set or not valid on this machine.
    /// </summary>
    public class PrinterNotValidException : Exception
    {
        public PrinterNotValidException() : base("The printer is not valid.")
        {
        }
    }
}
