/*
 * Carries the web API URL that SettingsMapper copies to and from local settings.
 */
#nullable disable
namespace AN.InstrumentManager.UI.Owin.Settings.SettingModels
{
    public class Endpoints
    {
        public string WebApi { get; set; }
    }
}
