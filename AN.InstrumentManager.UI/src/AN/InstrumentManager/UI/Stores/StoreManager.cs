/*
 * Keeps application state in a JSON file and updates it by reading the file, passing the action
 * through each reducer in array order and writing the result back. No copy is held in memory, so
 * every GetStore call re-reads and re-parses the file, falling back to an empty default store when
 * the file is missing or fails to parse. One static lock guards reads and writes across instances.
 * The lock is reentrant, so Dispatch can hold it while GetStore and UpdateStore take it again on
 * the same thread.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using AN.IM.Shared.Logger;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.Stores.Base;
using AN.InstrumentManager.UI.Stores.Instrument;
using AN.InstrumentManager.UI.Stores.Instrument.Models;

using Newtonsoft.Json;

namespace AN.InstrumentManager.UI.Stores
{
    public class StoreManager : IStoreManager
    {
        public StoreManager(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Holding the lock across read, reduce and write keeps two concurrent dispatches from
        /// reading the same file and losing one update.
        /// </summary>
        public void Dispatch<T>(T action)
        {
            lock (LockObject)
            {
                var store = GetStore();

                // Each reducer receives the store returned by the previous one.
                foreach (ReducerBase reducer in _reducers)
                {
                    store = reducer.Dispatch(action, store);
                }

                // The file is rewritten even when no reducer changed anything.
                UpdateStore(store);
            }
        }

        public async Task DispatchAsync<T>(T action)
        {
            await Task.Run(() => Dispatch(action));
        }

        public Store GetStore()
        {
            DirectoryHelper.EnsureDataFolderCreated(_logger);
            var storeFile = DirectoryHelper.GetStoreFile();

            lock (LockObject)
            {
                if (!File.Exists(storeFile))
                {
                    return GetDefaultStore();
                }

                using (var file = File.OpenRead(storeFile))
                {
                    using (var streamReader = new StreamReader(file))
                    {
                        var text = streamReader.ReadToEnd();

                        try
                        {
                            // An empty file or one holding only "null" deserializes to null here
                            // rather than throwing, so the default store is used in that case.
                            return JsonConvert.DeserializeObject<Store>(text) ?? GetDefaultStore();
                        }
                        catch (Exception ex)
                        {
                            // A parse error is logged and replaced by the default store, so the
                            // next dispatch overwrites the bad file.
                            _logger.LogError(ex.Message, ex);
                            return GetDefaultStore();
                        }
                    }
                }
            }
        }

        public Task<Store> GetStoreAsync()
        {
            return Task.Run(() => GetStore());
        }

        private void UpdateStore(Store store)
        {
            DirectoryHelper.EnsureDataFolderCreated(_logger);
            var storeFile = DirectoryHelper.GetStoreFile();

            /*  Attempting to ensure atomicity of the store file
             *  Check if file exists and delete it to prevent "Access to Path is Denied exception"
             */
            lock (LockObject)
            {
                try
                {
                    // A failed delete is only logged; CreateText below still opens the path and
                    // truncates any existing file.
                    if (File.Exists(storeFile)) File.Delete(storeFile);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.Message, ex);
                }

                using (var file = File.CreateText(storeFile))
                {
                    file.WriteLine(JsonConvert.SerializeObject(store));
                }
            }
        }

        private Store GetDefaultStore()
        {
            return new Store()
            {
                InstrumentStore = new InstrumentStore()
                {
                    RennedorVisionConnections = new RennedorVisionConnection[0],
                    NamedScales = new ScaleNames[0]
                }
            };
        }

        /// <summary>
        /// Static, so every StoreManager in the process shares one lock around the same file.
        /// </summary>
        private static readonly object LockObject = new object();
        private readonly ILogger _logger;

        #region Store Reducers

        /// <summary>
        /// The order of this array is the order in which reducers see each action.
        /// </summary>
        private readonly ReducerBase[] _reducers = new ReducerBase[]
        {
            new InstrumentReducer(),
        };

        #endregion //Store Reducers
    }
}
