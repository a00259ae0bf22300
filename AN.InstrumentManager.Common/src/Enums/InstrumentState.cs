/*
 * Names the operating states an instrument can report.
 */
namespace AN.InstrumentManager.Common.Enums
{
    public enum InstrumentState
    {
        Measurement,
        Idle,
        Sleep,
        Error,
        Edit,
        Sync
    }
}
