/*
 * Runs a one-time upgrade of user settings and local data, gated by the CallUpgrade setting. It
 * first copies the newest earlier user.config into the folder layout the current build reads, then
 * moves a legacy cache file into the current data folder. Both of those steps log their failures
 * and let the upgrade continue. It then lets the settings framework pull in the previous values,
 * clears the flag, resets WebApiUrl to its default and saves. Last, it asks the store to convert
 * to named scales if it has none.
 */
using System;
using System.IO;
using System.Linq;
using AN.InstrumentManager.UI.Properties;
using AN.InstrumentManager.UI.Stores;
using AN.InstrumentManager.UI.Stores.Instrument.Actions;
using GalaSoft.MvvmLight.Ioc;
using ILogger = AN.IM.Shared.Logger.ILogger;
using Settings = AN.InstrumentManager.UI.Properties.Settings; //keep this reference

namespace AN.InstrumentManager.UI.Helpers
{
    public static class UpgradeSettingsHelper
    {
        public static IStoreManager StoreManager => SimpleIoc.Default.GetInstance<IStoreManager>();

        public static void UpgradeUserSettings(ILogger logger)
        {
            // The flag is saved as false after a run, so later starts skip all migration.
            if (!Settings.Default.CallUpgrade)
                return;

            // This must come before Settings.Default.Upgrade, which reads the previous version's
            // user.config from the location this step fills.
            TryMigrateUserSettings(logger);
            TryMigrateCache(logger);

            Settings.Default.Upgrade();
            Settings.Default.CallUpgrade = false;

            // This replaces whatever WebApiUrl value the upgrade carried over with the default
            // defined for this build.
            Properties.Settings.Default.WebApiUrl = Settings.Default.Properties["WebApiUrl"].DefaultValue as string;
            Settings.Default.Save();

            TryUpgradeStoreToScaleNames();
        }

        private static void TryMigrateCache(ILogger logger)
        {
            try
            {
                var fileName = "IMCache.txt";
                var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                var legacyLocation = Path.Combine(appDataPath, "MIXIT InstrumentManager");
                if (Directory.Exists(legacyLocation))
                {
                    var legacyFileLocation = Path.Combine(legacyLocation, fileName);
                    if (File.Exists(legacyFileLocation))
                    {
                        var destFileName = DirectoryHelper.GetCacheFile();
                        var dataFolder = DirectoryHelper.GetDataFolder();
                        if (!Directory.Exists(dataFolder))
                        {
                            // An existing cache at the destination is deleted so that File.Copy,
                            // which does not overwrite, can succeed. A newly created folder has
                            // nothing to delete.
                            Directory.CreateDirectory(dataFolder);
                        }
                        else
                        {
                            if (File.Exists(destFileName))
                            {
                                File.Delete(destFileName);
                            }
                        }
                        
                        File.Copy(legacyFileLocation, destFileName);
                        File.Delete(legacyFileLocation);
                    }

                    // Directory.Delete without recursion throws if the legacy folder still holds
                    // other entries; the catch only logs it.
                    Directory.Delete(legacyLocation);
                }
            }
            catch (Exception e)
            {
                logger.LogError(e.Message, e);
            }
        }

        private static void TryUpgradeStoreToScaleNames()
        {
            // The conversion is skipped when named scales already exist, so repeated upgrades do
            // not dispatch it again.
            if (StoreManager.GetStore().InstrumentStore.NamedScales.Any())
                return;

            StoreManager.Dispatch(new UpgradeToScaleNamesAction());
        }

        private static void TryMigrateUserSettings(ILogger logger)
        {
            try
            {
                logger.LogInfo("Start");
                // This is the folder of the current user.config, whose last segment is the version
                // folder. Its parent, mainDir, is the per-application folder that holds all
                // versions.
                var execFilePath =
                    Path.GetDirectoryName(System
                        .Configuration.ConfigurationManager
                        .OpenExeConfiguration(System
                            .Configuration.ConfigurationUserLevel
                            .PerUserRoamingAndLocal).FilePath);

                var mainDir = Directory.GetParent(execFilePath).FullName;

                // An existing application folder is taken to mean the migration already happened.
                if (Directory.Exists(mainDir))
                {
                    logger.LogInfo("Already migrated");
                    return;
                }

                // Searches the sibling folders for names containing AN.InstrumentManager.UI and
                // treats each of their subfolders as a version.
                var dirs = Directory.GetDirectories(Directory.GetParent(mainDir).FullName);

                var dataDirName = Path.GetFileName(execFilePath);

                string latestVersion = null;
                var latestVersionPath = "";
                foreach (var dir in dirs)
                {
                    if (!dir.Contains("AN.InstrumentManager.UI"))
                        continue;

                    var versions = Directory.GetDirectories(dir);
                    foreach (var version in versions)
                    {
                        var v = Path.GetFileName(version);

                        if (v == dataDirName )
                            continue;

                        // Version folders whose names start with this prefix are never chosen as
                        // the source.
                        if (v.StartsWith("3.143."))
                            continue;

                        if (!CompareVersions(v, latestVersion))
                            continue;

                        latestVersion = v;
                        latestVersionPath = version;
                    }

                }

                // The copy goes under mainDir, into a folder named after the newest earlier
                // version. If no candidate was found, latestVersion is null, and the exception
                // from Path.Combine is caught and logged.
                var destination = Path.Combine(mainDir, latestVersion);

                Directory.CreateDirectory(destination);

                File.Copy(Path.Combine(latestVersionPath, "user.config"), Path.Combine(destination, "user.config"));
            }
            catch (Exception e)
            {
                logger.LogError(e.Message, e);
            }

            logger.LogInfo("Finish");

        }

        /// <summary>
        /// Returns true when versionA is at least versionB, comparing dot-separated parts from left
        /// to right: as numbers when both parse as int, otherwise ordinally. For example, 3.10.2
        /// against 3.9.5 is decided at 10 versus 9 and gives true. 3.1 against 3.1.4 matches on the
        /// shared parts and also gives true, so extra parts are ignored. A null versionB lets the
        /// first candidate win.
        /// </summary>
        static bool CompareVersions(string versionA, string versionB)
        {
            if (versionA == null)
                return false;

            if (versionB == null)
                return true;

            var aVersion = versionA.Split('.');
            var bVersion = versionB.Split('.');

            var aLength = aVersion.Length;
            var bLength = bVersion.Length;
            var minlength = Math.Min(aLength, bLength);

            for (var i = 0; i < minlength; i++)
            {
                int aNumber;
                int bNumber;
                var comparison = int.TryParse(aVersion[i], out aNumber) && int.TryParse(bVersion[i], out bNumber)
                    ? aNumber.CompareTo(bNumber)
                    : string.Compare(aVersion[i], bVersion[i], StringComparison.Ordinal);
                if (comparison > 0)
                    return true;

                if (comparison < 0)
                    return false;

            }

            return true;
        }
    }
}
