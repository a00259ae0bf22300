/*
 * Keeps worklists in the shared MemoryCache under 'InstrumentTypeName.Provider' keys and mirrors
 * the cache to a file in the data folder after every add or removal, one JSON key/value pair per
 * line. A lazily created singleton routes adds, removals and file writes through one static lock.
 * Deserialize reads that file back through AddItem and then deletes it, while SerializeToString
 * renders the same pairs as one JSON array string. Each entry expires seven days after it was
 * added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Threading;
using AN.InstrumentManager.UI.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;

namespace AN.InstrumentManager.UI.Caching
{
    public sealed class IMCache : IDisposable
    {
        /// <summary>
        /// Guards singleton creation and every cache mutation and file write; being static, one
        /// lock covers the whole process.
        /// </summary>
        private static volatile object _lockObject = new object();

        /// <summary>
        /// MemoryCache.Default is process-wide, so entries added by any other code also show up in
        /// counts, enumeration and the cache file.
        /// </summary>
        readonly System.Runtime.Caching.MemoryCache _objectCache;

        private static IMCache _instance;
        
        private IMCache()
        {
            _objectCache = System.Runtime.Caching.MemoryCache.Default;
        }

        public static IMCache Cache
        {
            get
            {
                // The outer test skips the lock on most accesses; the inner one stops two threads
                // that both saw null from each creating an instance.
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new IMCache();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Returns the cache file path, creating the data folder and, unless createWhenNotExisting
        /// is false, an empty file; Deserialize passes false so a missing file stays missing.
        /// </summary>
        private string GetCacheFile(Boolean createWhenNotExisting = true)
        {
            var folder = DirectoryHelper.GetDataFolder();
            var cacheFile = DirectoryHelper.GetCacheFile();

            lock (_lockObject)
            {
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                // Create cache file if not existing (and createWhenNotExisting = true)
                if (!File.Exists(cacheFile) & createWhenNotExisting)
                {
                    StreamWriter sw = File.CreateText(cacheFile);
                    sw.Close();
                    sw.Dispose();
                }
            }
            return cacheFile;
        }

        #region [provider specific cache handling]

        /// <summary>
        /// Adds a device worklist to the cache.
        /// </summary>
        /// <param name="worklist"></param>
        /// <param name="instrumentType"></param>
        /// <param name="provider"></param>
        public void AddWorklist(Worklist worklist, InstrumentType instrumentType, CacheKeys provider)
        {
            // The worklist is cloned so later changes to the caller's object do not alter the
            // cached copy; if Clone does not yield a Worklist, AddItem stores nothing.
            string key = GetKey(instrumentType, provider);
            // Clone Worklist to add
            var cloneWorklist = worklist.Clone() as Worklist;
            // Add Worklist to cache
            AddItem(key, cloneWorklist);
        }

        /// <summary>
        /// Gets a provider cached worklist
        /// </summary>
        /// <param name="instrumentType"></param>
        /// <param name="provider"></param>
        /// <returns></returns>
        public Worklist GetWorklist(InstrumentType instrumentType, CacheKeys provider)
        {
            var key = GetKey(instrumentType, provider);
            // Null when nothing is stored under the key or the entry has expired.
            return _objectCache[key] as Worklist;
        }

        /// <summary>
        /// Gets a device worklist from the cache
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        public IEnumerable<KeyValuePair<string, object>> GetWorklist(CacheKeys provider)
        {
            // Get all device provides worklists
            return _objectCache.Where(p => p.Key.Contains(provider.ToString()));
        }

        public bool HasWorklist(CacheKeys provider)
        {
            // Substring match on any key in the shared cache, e.g. 'Abc.WorklistClientApp' matches
            // WorklistClientApp.
            return _objectCache.Any(kvp => kvp.Key.Contains(provider.ToString()));
        }

        public bool HasWorklist(InstrumentType instrumentType, CacheKeys provider)
        {
            string key = GetKey(instrumentType, provider);
            return _objectCache.Any(kvp => kvp.Key.Contains(key));
        }

        /// <summary>
        /// Removes a device worklist from the cache
        /// </summary>
        /// <param name="instrumentType"></param>
        /// <param name="provider"></param>
        public void RemoveWorklist(InstrumentType instrumentType, CacheKeys provider)
        {
            string key = GetKey(instrumentType, provider);
            RemoveItem(key);
        }

        #endregion [/ provider specific cache handling]

        #region [general cache handling]

        private string GetKey(InstrumentType instrumentType, CacheKeys provider)
        {
            // Example: if GetNameString gives 'Abc' and provider is WorklistInstrument, the key is
            // 'Abc.WorklistInstrument'.
            return $"{instrumentType.GetNameString()}.{provider}";
        }

        public string GetInstrumentType(string key)
        {
            // Inverse of GetKey: 'Abc.WorklistInstrument' gives 'Abc'; a key without a dot is
            // returned whole, and the cut is at the first dot.
            int n = key.IndexOf(".", StringComparison.CurrentCultureIgnoreCase);
            return key.Substring(0, n > -1 ? n : key.Length);
        }

        public bool AddItem(string key, object value)
        {
            lock (_lockObject)
            {
                bool ret = false;

                // Null values are refused and return false. MemoryCache.Add leaves an existing
                // entry under the same key in place, yet the method still reports true and
                // rewrites the file.
                if (value != null)
                {
                    //set a new expiration (every provider item expires after 7 days)
                    _objectCache.Add(key, value, DateTimeOffset.Now.AddDays(7.0));
                    // Every successful add rewrites the whole file, so its cost grows with the
                    // number of entries.
                    WriteCacheToFile();
                    ret = true;
                }

                return ret;
            }
        }

        public object GetItem(string key)
        {
            return GetItem(key, false);
        }

       /// <summary>
       /// With remove set, a found entry is taken out and the file rewritten; the public overload
       /// always passes false.
       /// </summary>
       private object GetItem(string key, bool remove)
        {
            lock (_lockObject)
            {
                object obj = _objectCache[key];

                if (obj != null)
                {
                    if (remove)
                    {
                        _objectCache.Remove(key);
                        WriteCacheToFile();
                    }
                }
                return obj;
            }
        }

        public void RemoveItem(string key)
        {
            lock (_lockObject)
            {
                _objectCache.Remove(key);
                WriteCacheToFile();
            }
        }

        public void ClearCache()
        {
            // Cast to enumerable list if any
            var keys = _objectCache.Select(i => i.Key).ToList();
            // Keys are copied to a list first so removals do not disturb enumeration of the cache;
            // an empty cache returns without touching the file.
            if (keys.Any())
            {
                lock (_lockObject)
                {
                    foreach (var key in keys)
                    {
                        _objectCache.Remove(key);
                    }
                    WriteCacheToFile();
                }
            }
        }

        #endregion [/ general cache handling]

        #region [method serialization]

        /// <summary>
        /// Public way to write the file under the lock, since the private writer takes no lock
        /// itself.
        /// </summary>
        public void Serialize()
        {
            lock (_lockObject)
            {
                WriteCacheToFile();
            }
        }

        private void WriteCacheToFile()
        {
            try
            {
                // With no entries the file is deleted rather than left stale.
                if (_objectCache.GetCount() < 1)
                {
                    File.Delete(GetCacheFile());
                    return;
                }

                string filePath = GetCacheFile();
                // Try to wait until file is released by other process
                WaitForFile(filePath);
                // Truncate needs an existing file, which GetCacheFile ensures, and empties it
                // before the entries are written.
                using (var fs = new FileStream(filePath, FileMode.Truncate))
                {
                    using (var writer = new StreamWriter(fs))
                    {
                        // Loop all worklistproviders
                        foreach (var item in _objectCache)
                        {
                            // One line per entry: the pair serialized with KeyValuePairConverter
                            // gives an object with Key and Value, which Deserialize reads back
                            // line by line.
                            var serializedItem = JsonConvert.SerializeObject(new KeyValuePair<string, object>(item.Key, item.Value), new KeyValuePairConverter());
                            writer.WriteLine(serializedItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only traced, so callers never see write errors and the in-memory
                // cache stays as it is.
                System.Diagnostics.Trace.TraceError($@"Failed to write the cache file to '{GetCacheFile()}'. {ex.GetType().Name} message: {ex.Message}");
            }
        }

        /// <summary>
        /// Tries an exclusive open up to 11 times, sleeping 500 ms after each of the first 10
        /// failures (about 5 seconds). Returns true as soon as an open succeeds and false once the
        /// tries exceed 10.
        /// </summary>
        private bool WaitForFile(string fullPath)
        {
            int numTries = 0;
            while (true)
            {
                ++numTries;
                try
                {
                    // Attempt to open the file exclusively.
                    using (FileStream fs = new FileStream(fullPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 100))
                    {
                        // Reading a byte confirms access; on an empty file it returns -1 without
                        // throwing.
                        fs.ReadByte();

                        // If we got this far the file is ready
                        break;
                    }
                }
                catch (Exception)
                {
                    if (numTries > 10)
                    {
                        // Waited 5 seconds and the file is still locked.
                        return false;
                    }

                    // Wait for the lock to be released
                    Thread.Sleep(500);
                }
            }

            return true;
        }

        #endregion [/method serialization]

        #region [method deserialization]

        /// <summary>
        /// Converts the object cache to a serialized string
        /// </summary>
        /// <returns></returns>
        public string SerializeToString()
        {
            lock (_lockObject)
            {
                var jsonSerializedObjectCache = string.Empty;
                try
                {
                    // Each pair is serialized to a JSON string and parsed back to an object, so
                    // the outer serialization gives an array of {Key, Value} objects rather than
                    // an array of strings; an empty cache or any failure yields an empty string.
                    if (_objectCache.GetCount() >= 1)
                    {
                        // Loop all worklistproviders
                        jsonSerializedObjectCache = JsonConvert.SerializeObject(_objectCache
                            .Select(item => new KeyValuePair<string, object>(item.Key, item.Value)).Select(kvp =>
                                JsonConvert.SerializeObject(kvp,
                                    new KeyValuePairConverter())).Select(JsonConvert.DeserializeObject).ToArray());
                    }
                }
                catch (Exception)
                {
                    jsonSerializedObjectCache = string.Empty;
                    // ignored
                }
                return jsonSerializedObjectCache;
            }
        }

        public void Deserialize()
        {
            try
            {
                // Passing false keeps GetCacheFile from creating an empty file when none exists;
                // the data folder is still created.
                var cacheFile = GetCacheFile(false);
                if (File.Exists(cacheFile))
                {
                    using (var reader = new StreamReader(cacheFile))
                    {
                        while (!reader.EndOfStream)
                        {
                            var line = reader.ReadLine();
                            if (!string.IsNullOrEmpty(line))
                            {
                                // Values are always read as Worklist, so only worklist entries
                                // round-trip; lines missing a key or a value are skipped.
                                var deserializedItem = JsonConvert.DeserializeObject<KeyValuePair<string, Worklist>>(line);
                                if (deserializedItem.Key != null && deserializedItem.Value != null)
                                {
                                    // AddItem gives each restored entry a fresh seven-day expiry
                                    // counted from load time, not from when it was first cached.
                                    AddItem(deserializedItem.Key, deserializedItem.Value);
                                }
                            }
                        }
                    }
                    // Delete cache file
                    File.Delete(cacheFile);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a malformed line, ends the load; entries added before it
                // remain and the file is not deleted.
                System.Diagnostics.Trace.TraceError($@"Failed to deserialize. {ex.GetType()}: {ex.Message}");
                // ignored
            }
        }

        #endregion [/method deserialization]

        public void Dispose()
        {
            System.Diagnostics.Trace.TraceInformation("Dispose IMCache!");
            _objectCache.Dispose();
        }

        ~IMCache()
        {
            System.Diagnostics.Trace.TraceInformation("Finalize IMCache!");
            _objectCache.Dispose();
        }
    }
}
