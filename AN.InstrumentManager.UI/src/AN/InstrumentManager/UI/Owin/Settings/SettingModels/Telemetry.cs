/*
 * Carries the single telemetry on/off flag between local settings and the API model.
 */
#nullable disable
namespace AN.InstrumentManager.UI.Owin.Settings.SettingModels
{
    public class Telemetry
    {
        public bool Enabled { get; set; }
    }
}
