/*
 * Builds the application's fixed paths under the current user's local application data folder: an
 * install folder beneath FENBELIX and IM, with dat and bin subfolders, and the cache and store
 * files inside dat. The getters only compose paths and touch nothing on disk;
 * EnsureDataFolderCreated is the only method that creates a folder.
 */
using System;
using System.IO;
using AN.IM.Shared.Logger;

namespace AN.InstrumentManager.UI.Helpers
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// Resolved once when the class is first used, so every path shares the same root.
        /// </summary>
        private static readonly string LOCALAPPDATA = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        private const string FENBELIX = "JaltaVan";
        private const string IM = "Instrument Manager";
        private const string DAT = "dat";
        private const string BIN = "bin";

        private const string CACHE = "IMCache.txt";
        private const string STORE = "store.im";

        public static string GetDataFolder()
        {
            return Path.Combine(GetInstallFolder(), DAT);
        }

        public static string GetBinFolder()
        {
            return Path.Combine(GetInstallFolder(), BIN);
        }

        public static void EnsureDataFolderCreated(ILogger logger)
        {
            var dataFolder = GetDataFolder();
            if (!Directory.Exists(dataFolder))
            {
                try
                {
                    Directory.CreateDirectory(dataFolder);
                }
                catch (Exception ex)
                {
                    // A failure is logged and not rethrown, so the data folder may still be
                    // missing after the call returns.
                    logger.LogError(ex.Message, ex);
                }
            }
        }

        public static string GetInstallFolder()
        {
            return Path.Combine(LOCALAPPDATA, FENBELIX, IM);
        }

        public static string GetCacheFile()
        {
            return Path.Combine(GetDataFolder(), CACHE);
        }

        public static string GetStoreFile()
        {
            return Path.Combine(GetDataFolder(), STORE);
        }
    }
}
