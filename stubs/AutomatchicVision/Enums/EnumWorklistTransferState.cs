// Stand-in for the AMV instrument SDK, which can't be had here: a simulated instrument that
// runs in-process (see SimulatedInstrument). This file: whether the instrument may ask to sync.
namespace ColorResearch.Drivers.AutomatchicVision.Enums
{
    /// <summary>
    /// Whether the instrument asks the host to synchronize after a measurement: always, never,
    /// or once and then never. The second spelling of each member is the one older callers use.
    /// </summary>
    public enum EnumWorklistTransferState
    {
        ENABLED,
        DISABLED,
        ENABLED_FOR_ONE_CYCLE,
        Start = ENABLED,
        Finish = ENABLED,
        Stop = DISABLED
    }
}
