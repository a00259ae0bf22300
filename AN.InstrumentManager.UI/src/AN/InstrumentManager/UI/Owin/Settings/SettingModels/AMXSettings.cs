/*
 * Carries the AMX minimum firmware version between local settings and the API model.
 */
namespace AN.InstrumentManager.UI.Owin.Settings.SettingModels
{
    public class AMXSettings
    {
        public string MinimumFirmwareVersion { get; set; }
    }
}
