// Stand-in for the AMV instrument SDK, which can't be had here: a simulated instrument that
// runs in-process (see SimulatedInstrument). This file: how a connection reaches the instrument.
namespace ColorResearch.Drivers.AutomatchicVision
{
    /// <summary>
    /// How a connection reaches the instrument. The second spelling of each member is the one
    /// older callers use.
    /// </summary>
    public enum ConnectionType
    {
        Usb,
        Wifi,
        USB = Usb,
        Broadcast = Wifi
    }
}
