/*
 * A plain holder for what a probe learned about an instrument: its identity, firmware version and
 * whether that version is supported, and the port settings that reached it.
 */
using AN.Drivers.Variable.Interfaces;

namespace AN.Drivers.Variable.Info
{
    /// <summary>
    /// Filled by the model driver from the device-info reply of a probe.
    /// </summary>
    public class SetupInformation : ISetupInformation
    {
        /// <summary>
        /// Not stored separately: it reads DeviceFullModelName, so setting that property also
        /// changes DeviceName.
        /// </summary>
        public string DeviceName => DeviceFullModelName;
        public string DeviceModel { get; set; }
        public string Manufacturer { get; set; }
        public string FirmwareVersion { get; set; }
        public string SerialNumber { get; set; }
        public string DeviceFullModelName { get; set; }
        public int ModelNumber { get; set; }
        public bool IsFirmwareSupported { get; set; }
        public IVariablePortSettings PortSettings { get; set; }

        public override string ToString()
        {
            return $"{Manufacturer} {DeviceModel} ({DeviceFullModelName}) serial: {SerialNumber}, firmware: {FirmwareVersion}";
        }
    }
}
