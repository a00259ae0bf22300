/*
 * Holds the combined device information for the dev_info command and builds it from the raw reply
 * lines. DeserializeFromJson accepts either seven separate JSON messages or a single message whose
 * Payload array holds them. It parses each position with its own command data type and copies the
 * fields into one object. Calibration data is wrapped in a CalibrationStatus, and the device's
 * Unix time is converted to a local DateTime.
 */
using System;
using System.Linq;

using Newtonsoft.Json;

using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Exceptions;
using AN.Drivers.Variable.Info;
using AN.Drivers.Variable.Interfaces;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class GetDeviceInfoCommandData : BaseCommandData
    {
        public string SerialNumber { get; set; }
        public string FirmwareMain { get; set; }
        public string FirmwareSub { get; set; }
        public decimal BatteryPercentage { get; set; }
        public float BatteryVolts { get; set; }
        /// <summary>
        /// The setter is private, so this property is set only by DeserializeFromJson within this
        /// class.
        /// </summary>
        public BatteryStatus BatteryStatus { get; private set; }
        public IVariableCalibrationStatus CalibrationStatus { get; set; }
        public DateTime CurrentTime { get; set; }
        public string ModelName { get; set; }
        public int ModelNumber { get; set; }
        public bool IsAmxPro { get; set; }
        public int LibraryVersion { get; set; }

        public static GetDeviceInfoCommandData DeserializeFromJson(string[] response)
        {
            // A single line is treated as one wrapped reply: its Payload elements are turned back
            // into strings, so the seven-message path below handles both layouts.
            if (response.Length == 1)
                response = JsonConvert.DeserializeObject<DeviceInfoResponse>(response[0])
                    .Payload.Select(x => x.ToString()).ToList().ToArray();
            
            // Fewer than seven messages after any unwrapping is rejected; messages beyond the
            // seventh are ignored.
            if (response.Length < 7)
                throw new CommunicationException("Instrument did not return enough messages for the DeviceInformation command.");

            // The position sets the meaning: 0 serial, 1 firmware, 2 battery, 3 calibration, 4
            // time, 5 model, 6 library.
            var serial = JsonConvert.DeserializeObject<GetSerialCommandData>(response[0]);
            var firmware = JsonConvert.DeserializeObject<GetFirmwareCommandData>(response[1]);
            var battery = JsonConvert.DeserializeObject<GetBatteryCommandData>(response[2]);
            var calibration = JsonConvert.DeserializeObject<GetCalibrationInfoCommandData>(response[3]);
            var time = JsonConvert.DeserializeObject<GetTimeCommandData>(response[4]);
            var model = JsonConvert.DeserializeObject<GetModelCommandData>(response[5]);
            var library = JsonConvert.DeserializeObject<GetLibraryCommandData>(response[6]);

            var calibrationStatus = new CalibrationStatus(calibration);

            return new GetDeviceInfoCommandData
            {
                SerialNumber = serial.Serial,
                FirmwareMain = firmware.Main,
                FirmwareSub = firmware.Sub,
                BatteryVolts = battery.Volts,
                BatteryPercentage = battery.Percent,
                BatteryStatus = battery.State,
                CalibrationStatus = calibrationStatus,
                CurrentTime = Utils.UnixTimeStampToUtcDateTime(time.CurrentUnixTime).ToLocalTime(),
                ModelNumber = model.ModelNumber,
                ModelName = model.ModelName,
                IsAmxPro = model.IsAmxPro,
                LibraryVersion = library.Version
            };
        }

        public override string ToString()
        {
            return $@"DeviceInfo - Serial: {SerialNumber}, Firmware: {FirmwareMain}-{FirmwareSub}, CurrentTime: {CurrentTime}";
        }

        public override string Cmd { get; set; } = "dev_info";

        /// <summary>
        /// Shape of the wrapped single-message reply; only Payload is read.
        /// </summary>
        private class DeviceInfoResponse : BaseCommandData
        {
            public override string Cmd { get; set; }
            public object[] Payload { get; set; }
        }
    }
}
