/*
 * Mix job contract: StartMix takes and returns a MixLog, results come as ResultInfo, DeleteMix
 * returns an int, and ClearResults returns a bool.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.MM.Mix.Process;
using RENNEDOR.Vision.Driver.Model;

namespace AN.InstrumentManager.UI.InstrumentEngine.Instruments.Interfaces
{
    public interface IQueueableInstrument : IInstrument
    {
        MixLog StartMix(MixLog log);
        ResultInfo GetMixJobResults();
        int DeleteMix(string mixLogId, int layerDisplayNumber);
        bool ClearResults();
    }
}
