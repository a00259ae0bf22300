/*
 * Groups all settings sections and a store into one object, which SettingsMapper builds from local
 * settings and reads when applying changes.
 */
namespace AN.InstrumentManager.UI.Owin.Settings
{
    using SettingModels;

    public class SettingsApiModel
    {
        public Instruments Instruments { get; set; }

        public Telemetry Telemetry { get; set; }

        public SerialScaleSettings SerialScaleSettings { get; set; }

        public Endpoints Endpoints { get; set; }

        public AMVSettings AMVSettings { get; set; }

        public AMXSettings AMXSettings { get; set; }

        public Stores.Store Store { get; set; }
    }
}
