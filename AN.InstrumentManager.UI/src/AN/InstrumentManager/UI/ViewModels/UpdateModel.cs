/*
 * Holds three strings: the Instrument Manager version, the updater version and the updater install
 * method.
 */
namespace AN.InstrumentManager.UI.ViewModels
{
    public class UpdateModel
    {
        public string InstrumentManagerVersion { get; set; }

        public string UpdaterVersion { get; set; }

        public string UpdaterInstallMethod { get; set; }
    }
}
