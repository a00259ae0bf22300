/*
 * Holds ten on/off switches for the AM3 instrument, all freely settable with no checks; a new
 * instance has every switch off. It shares names with several InstrumentSettings switches but no
 * base type, so values are copied one by one.
 */
#pragma warning disable 1591    // Missing XML comments warning

namespace AN.Drivers.LORVENEX.Info
{
    public class AM3InstrumentSettings
    {
        public bool LabCalculationEnabled { get; set; }
        public bool SpectroTemperatureCorrectionEnabled { get; set; }
        public bool BatteryCheckEnabled { get; set; }
        public bool SwitchOffTimeEnabled { get; set; }
        public bool SoundEnabled { get; set; }
        public bool PincontrolEnabled { get; set; }
        public bool AutoFireEnabled { get; set; }
        public bool DisplayValuesControlEnabled { get; set; }
        public bool InputNameControlEnabled { get; set; }
        public bool FlyerDetectionEnabled { get; set; }
    }
}
