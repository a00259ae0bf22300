/*
 * Dispatches store-updating actions and reads the current store, synchronously or asynchronously.
 */
using System.Threading.Tasks;

namespace AN.InstrumentManager.UI.Stores
{
    public interface IStoreManager
    {
        void Dispatch<T>(T action);
        Task DispatchAsync<T>(T action);

        Store GetStore();
        Task<Store> GetStoreAsync();
    }
}
