// Stand-in for the AMV instrument SDK, which can't be had here: a simulated instrument that
// runs in-process (see SimulatedInstrument). This file: the instrument's state.
namespace ColorResearch.Drivers.AutomatchicVision.Enums
{
    /// <summary>
    /// State the instrument reports. DEVICE_UPDATING: it holds measurements not yet read by the
    /// host and wants a worklist exchange. The second spelling of each member is the one older
    /// callers use.
    /// </summary>
    public enum EnumSystemSubstate
    {
        DEVICE_IDLE,
        DEVICE_UPDATING,
        DEVICE_ERROR,
        None = DEVICE_IDLE,
        WorklistBusy = DEVICE_UPDATING,
        Error = DEVICE_ERROR
    }
}
