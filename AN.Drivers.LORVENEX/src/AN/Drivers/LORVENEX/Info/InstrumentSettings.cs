/*
 * Fourteen boolean switches and one integer count for the instrument, all freely settable with no
 * checks. A new instance has every switch off and PinCountControl at 0. Nine switch names also
 * appear in AM3InstrumentSettings, but the two classes share no base type.
 */
#pragma warning disable 1591    // Missing XML comments warning

namespace AN.Drivers.LORVENEX.Info
{
    public class InstrumentSettings
    {
        public bool LabCalculationEnabled { get; set; }
        public bool SpectroTemperatureCorrectionEnabled { get; set; }
        public bool BatteryCheckEnabled { get; set; }
        public bool SwitchOffTimeEnabled { get; set; }
        public bool SoundEnabled { get; set; }
        public bool StrayLightCompensationEnabled { get; set; }
        public bool MacBethCalculationEnabled { get; set; }
        public bool PincontrolEnabled { get; set; }
        public bool SpectroWithCameraEnabled { get; set; }
        /// <summary>
        /// The only non-boolean member; no range is enforced, so a negative count is stored as
        /// given.
        /// </summary>
        public int PinCountControl { get; set; }
        public bool CameraTemperatureCorrectionEnabled { get; set; }
        public bool AutoFireEnabled { get; set; }
        public bool DisplayValuesControlEnabled { get; set; }
        public bool InputNameControlEnabled { get; set; }
        public bool FlyerDetectionEnabled { get; set; }
    }
}
