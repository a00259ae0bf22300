/*
 * Shared base of both mix contracts, adding only the scale action event.
 */
using AN.InstrumentManager.Common.EventArgs;

namespace AN.InstrumentManager.Common.Contracts
{
    public interface IMixInstrumentBase : IInstrument
    {
        event System.EventHandler<GenericEventArgs<MM.Mix.Process.MixActions>> ScaleActionReceived;
    }
}
