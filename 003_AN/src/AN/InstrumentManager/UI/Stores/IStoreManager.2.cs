using AN.InstrumentManager.UI.Stores.Instrument.Actions;
using System.Threading.Tasks;
using System.Windows;

namespace AN.InstrumentManager.UI.Stores
{
    /// <summary>
    /// Applies actions to the shared store, either synchronously or awaited.
    /// </summary>
    public interface IStoreManager
    {
        void Dispatch<T>(T action);
        Task DispatchAsync<T>(T action);
        Store GetStore();
        Task<Store> GetStoreAsync();
    }
}
