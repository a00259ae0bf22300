/*
 * Launches the firmware installer from the Firmware folder under the current working directory,
 * passing the serial number and this process's id, and returns without waiting for it.
 */
using System.Diagnostics;
using System.IO;

namespace AN.InstrumentManager.UI.Helpers
{
    public static class FirmwareUpdateHelper
    {
        public static void StartFirmwareInstallation(string serialNumber)
        {
            var currentProcess = Process.GetCurrentProcess();
            Process.Start(Path.Combine(System.Environment.CurrentDirectory, "Firmware", "AMVFirmwareInstaller.exe"), $"serial={serialNumber} origin={currentProcess.Id}");
        }
    }
}
