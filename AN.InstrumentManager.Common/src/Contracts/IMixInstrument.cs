/*
 * Mix scale contract built on a MixLog and its MixLayer steps. StartMix and ResumeMix take a log
 * and layer number, the layer methods return the next MixLayer, and WeightStatusReceived reports
 * MixStatus updates.
 */
using System;
using AN.InstrumentManager.Common.EventArgs;
using AN.MM.Mix.Process;

namespace AN.InstrumentManager.Common.Contracts
{
    /// <summary>
    ///     Interface IMixInstrument
    /// </summary>
    public interface IMixInstrument : IMixInstrumentBase, IInstrument
    {
        event EventHandler<GenericEventArgs<MixStatus>> WeightStatusReceived;

        MixLog StartMix(MixLog log, int layerNumber);

        MixLog ResumeMix(MixLog log, int layerNumber);

        MixLog CompleteLayer(bool cancelled);

        MixLayer NextLayer(MixLayer layer);

        MixLayer NextToner();

        MixLayer Skip();

        MixLayer Recalculate();

        MixLog PauseMix();

        MixLog CompleteMix();

        MixLayer UpdateBatchIdForActiveToner(string tonerCode, string batchId);
    }
}
