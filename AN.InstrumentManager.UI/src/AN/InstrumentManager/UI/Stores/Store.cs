using AN.InstrumentManager.UI.Stores.Instrument;

namespace AN.InstrumentManager.UI.Stores
{
    /// <summary>
    ///  Store for all stores in the Instrument Manager
    /// </summary>
    public class Store
    {
        public InstrumentStore InstrumentStore;

        /// <summary>
        ///  Make a deep clone of the store
        /// </summary>
        public Store Clone()
        {
            // Depends on InstrumentStore.Clone for the deep copy, and throws
            // NullReferenceException if InstrumentStore is null.
            return new Store()
            {
                InstrumentStore = InstrumentStore.Clone()
            };
        }
    }
}
