/*
 * Builds a snapshot of an instrument's identity and state by combining names from the setup
 * information with values read from the device-info command data. CreateFromDeviceInfo is the only
 * code that fills the private-set properties, so they are populated once, when the instance is
 * created. The four AMX-specific properties have public setters and can still be changed
 * afterwards.
 */
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Interfaces;

namespace AN.Drivers.Variable.Info
{
    class AMXInstrumentStatus : IVariableInstrumentStatus
    {
        public string DeviceName { get; private set; }
        public string DeviceModel { get; private set; }
        public string SerialNumber { get; private set; }
        public string FirmwareVersion { get; private set; }
        public decimal BatteryPercentage { get; private set; }
        public float BatteryVolts { get; private set; }
        public System.DateTime CurrentTime { get; private set; }
        public IVariableCalibrationStatus CalibrationStatus { get; private set; }
        public string AmxFullModelName { get; set; }
        public int CatalogNumber { get; set; }
        public bool IsAmxPro { get; set; }
        public int LibraryVersion { get; set; }
        /// <summary>
        /// DeviceName and DeviceModel come from setupInfo and everything else comes from
        /// deviceInfo. The firmware version is not copied but formatted by Utils from its main and
        /// sub parts.
        /// </summary>
        internal static AMXInstrumentStatus CreateFromDeviceInfo(ISetupInformation setupInfo, GetDeviceInfoCommandData deviceInfo)
        {
            return new AMXInstrumentStatus()
            {
                DeviceName = setupInfo.DeviceName,
                DeviceModel = setupInfo.DeviceModel,
                SerialNumber = deviceInfo.SerialNumber,
                FirmwareVersion = Utils.FirmwareStringFromMainSub(deviceInfo.FirmwareMain, deviceInfo.FirmwareSub),
                BatteryPercentage = deviceInfo.BatteryPercentage,
                BatteryVolts = deviceInfo.BatteryVolts,
                CalibrationStatus = deviceInfo.CalibrationStatus,
                CurrentTime = deviceInfo.CurrentTime,
                AmxFullModelName = deviceInfo.ModelName,
                CatalogNumber = deviceInfo.ModelNumber,
                IsAmxPro = deviceInfo.IsAmxPro,
                LibraryVersion = deviceInfo.LibraryVersion
            };
        }
        /// <summary>
        /// Summary for logs or display; it leaves out the calibration status and the four
        /// AMX-specific properties.
        /// </summary>
        public override string ToString()
        {
            return $"{DeviceModel} {DeviceName} serial: {SerialNumber}, Firmware: {FirmwareVersion}, Battery: {BatteryVolts}V - {BatteryPercentage}%, Time: {CurrentTime}";
        }
    }
}
