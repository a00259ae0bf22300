/*
 * Spectro instrument contract whose Sync turns a Worklist into SyncWorklistData.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;

namespace AN.InstrumentManager.UI.InstrumentEngine.Instruments.Interfaces
{
    public interface ISpectroInstrument : IInstrument
    {
        SyncWorklistData Sync(Worklist workList);
    }
}
