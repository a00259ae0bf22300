/*
 * Launches an external updater executable from a fixed folder under Program Files. It either
 * installs, with an optional version argument, or checks for updates and reports the result
 * through a callback.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Net.NetworkInformation;

namespace AN.InstrumentManager.UI
{
    static class UpdaterHelper
    {
        /// <summary>
        /// Resolved once, when the class is first used. The 32-bit Program Files folder is
        /// preferred, and the plain Program Files folder is used when the first comes back empty.
        /// </summary>
        private static readonly string _updaterFolder = GetUpdaterLocation();
        private static readonly string _updaterName = "AN.MM.IM.Updater.exe";

        public static void StartUpdater(string version = null)
        {
            var startInfo = new ProcessStartInfo();
            startInfo.WorkingDirectory = _updaterFolder;
            startInfo.FileName = Path.Combine(_updaterFolder, _updaterName);            
            
            if (version != null)
            {
                startInfo.Arguments = version;
            }

            Process.Start(startInfo);
        }

        public static void CheckForUpdates(Action<bool> Callback)
        {
            var startInfo = new ProcessStartInfo();
            startInfo.WorkingDirectory = _updaterFolder;
            startInfo.FileName = Path.Combine(_updaterFolder, _updaterName);            
            startInfo.Arguments = "check";

            var bg = new BackgroundWorker();
            // The process starts on the calling thread; only the wait for it to exit runs on the
            // background worker.
            Process process = Process.Start(startInfo);
            bg.DoWork += (a, b) =>
            {
                process?.WaitForExit();
            };

            bg.RunWorkerCompleted += (a, b) =>
            {
                // Reports true only for exit code 1, and false when Process.Start returned null.
                // RunWorkerCompleted runs on the caller's synchronization context when there is
                // one, such as the UI thread.
                Callback?.Invoke(process?.ExitCode == 1);
            };

            bg.RunWorkerAsync();
        }

        private static string GetUpdaterLocation()
        {
            string baseLocation = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            if(string.IsNullOrWhiteSpace(baseLocation))
                baseLocation = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            return Path.Combine(baseLocation, "JaltaVan", "Instrument Manager");
        }
    }
}
