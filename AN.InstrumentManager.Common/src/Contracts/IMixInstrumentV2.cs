/*
 * Async mix scale contract. It connects and disconnects, sets a target weight and raises
 * WeightReceived with weights; MaximumWeight may be null.
 */
using AN.InstrumentManager.Common.EventArgs;
using System.Threading.Tasks;

namespace AN.InstrumentManager.Common.Contracts
{
    public interface IMixInstrumentV2 : IMixInstrumentBase, IInstrument
    {
        event System.EventHandler<GenericEventArgs<double>> WeightReceived;

        Task ConnectAsync();

        Task DisconnectAsync();

        Task SetTargetWeightAsync(double value);

        decimal? MaximumWeight { get; }
    }
}
