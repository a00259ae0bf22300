/*
 * Copies a settings reply into read-only properties at construction and keeps no link to the reply
 * object, so newer settings need a new instance.
 */
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Interfaces;

namespace AN.Drivers.Variable.Info
{
    /// <summary>
    /// Settings from a "settings" reply; the limits are the calibration and green-check periods.
    /// </summary>
    internal class AMXDeviceSettings : IVariableDeviceSettings
    {
        public string WorklistItemLabel1 { get; }
        public string WorklistItemLabel2 { get; }
        public int CalibrationValidPeriodInMinutes { get; }
        public int GreenCheckValidPeriodInMinutes { get; }

        public AMXDeviceSettings(SettingsCommandData settings)
        {
            WorklistItemLabel1 = settings.WorklistItemKey1;
            WorklistItemLabel2 = settings.WorklistItemKey2;
            // A missing limit becomes 0 minutes, which cannot be told apart from a reported 0.
            CalibrationValidPeriodInMinutes = settings.UserCalibrationLimit ?? 0;
            GreenCheckValidPeriodInMinutes = settings.UserVerificationLimit ?? 0;
        }
    }
}
