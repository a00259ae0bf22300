/*
 * Process-wide settable values for updater details, starting as null and false.
 */
namespace AN.InstrumentManager.UI
{
    public static class Global
    {
        public static string UpdaterVersion { get; set; }
        public static string UpdaterInstallMethod { get; set; }
        public static bool InstallRun { get; set; }
    }
}
