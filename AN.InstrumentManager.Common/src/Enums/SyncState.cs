/*
 * Worklist sync states with fixed numbers, passed to SetSynchronizeWorklistState.
 */
namespace AN.InstrumentManager.Common.Enums
{
    public enum SyncState
    {
        Started = 0,
        Completed = 1,
        Faulted = 2
    }
}
