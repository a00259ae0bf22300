// Stand-in for the AMV instrument SDK, which can't be had here: a simulated instrument that
// runs in-process (see SimulatedInstrument). This file: thrown when no instrument answers.
namespace ColorResearch.Drivers.AutomatchicVision.Exceptions
{
    /// <summary>
    /// No instrument is connected, or the connected one went away.
    /// </summary>
    public class AutomatchicVisionConnectionLostException : AutomatchicVisionDriverException
    {
        public AutomatchicVisionConnectionLostException(string message) : base(-2, message)
        {
        }
    }
}
