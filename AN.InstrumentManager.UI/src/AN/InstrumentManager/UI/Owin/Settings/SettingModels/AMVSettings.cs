/*
 * Settings section for the AMV instrument, copied between local settings and the API model by
 * SettingsMapper.
 */
namespace AN.InstrumentManager.UI.Owin.Settings.SettingModels
{
    public class AMVSettings
    {
        public string DefaultNetworkAdaptorId { get; set; }
        public string MinimumFirmwareVersion { get; set; }
        public bool OnlyUSBConnection { get; set; }
    }
}
