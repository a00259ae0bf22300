/*
 * Spectro driver contract whose SyncWorkList takes an instrument id and a Worklist and returns a
 * Worklist.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;

namespace AN.InstrumentManager.UI.InstrumentEngine.Drivers
{
    public interface ISpectroDriver : IInstrumentDriver
    {
        Worklist SyncWorkList(string instrumentId, Worklist addWorkList);
    }
}
