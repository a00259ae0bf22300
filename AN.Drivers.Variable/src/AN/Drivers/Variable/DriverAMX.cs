using System;
using System.Linq;
using System.Text.RegularExpressions;
using AN.Drivers.Variable.Interfaces;
using AN.Drivers.Variable.Commands;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable
{
    /// <summary> Variable Optical Attenuator driver. </summary>
    public sealed class DriverAMX : VariableBaseDriver
    {
        /// <summary> Minimum supported firmware (6.0) </summary>
        internal const string SupportedFirmwareMin = "06.00";

        /// <summary> Maximum supported firmware (6.99) </summary>
        internal const string SupportedFirmwareMax = "06.99";

        /// <summary> Supported product IDs </summary>
        private static readonly string[] _usbProductIds =
        {
            "0094",
            "82cb",
            "8D45" // found for dock
        };

        /// <summary> Product ID (PID) for DOCK </summary>
        private const string _usbProductIdDock = "8D45";

        /// <summary> Supported vendor IDs </summary>
        private static readonly string[] _usbVendorIds =
        {
            "1FC9", // ZALMEDEX vendor id
            "10c4" // Silicon Labs vendor id
        };

        /// <summary> Vendor ID (VID) for DOCK (silicon labs) </summary>
        private const string _usbVendorIdDock = "10c4";

        /// <summary> Model </summary>
        public const string Model = "AMX";

        /// <summary> Model getter. </summary>
        protected override string DeviceModel
        {
            get
            {
                return Model;
            }
        }

        /// <summary> Elements of Port Settings. </summary>
        protected override IVariablePortSettings PortSettings { get; set; } = new VariablePortSettingsUSB();

        /// <summary> Constructor, traces the initialization. </summary>
        public DriverAMX()
        {
            System.Diagnostics.Trace.TraceInformation("Initialized port settings and data path for " + DeviceModel + ".");
        }

        /// <summary> Converts received setting objects mixed in a list into their respective devicesetup object. </summary>
        /// <param name="scanResult"> Received answers from the device corresponding to requested commands. </param>
        /// <param name="portSettings"> Configured communication port settings. </param>
        /// <returns> If successful returns a <see langword="SetupInformation" /> object else returns null. </returns>
        protected override ISetupInformation GetConnectedInstrumentInfo(string[] scanResult, IVariablePortSettings portSettings)
        {
            // cast to appropriate data objects
            Commands.CommandData.GetDeviceInfoCommandData deviceInfo;
            // Answers that cannot be deserialized yield null, which the caller treats as no
            // instrument.
            try
            {
                deviceInfo = Commands.CommandData.GetDeviceInfoCommandData.DeserializeFromJson(scanResult);
            }
            catch { return null; }

            var returnValue = new SetupInformation
            {
                DeviceModel = DeviceModel,
                Manufacturer = Manufacturer,
                FirmwareVersion = Utils.FirmwareStringFromMainSub(deviceInfo.FirmwareMain, deviceInfo.FirmwareSub),
                SerialNumber = deviceInfo.SerialNumber,
                PortSettings = portSettings,
                DeviceFullModelName = deviceInfo.ModelName,
                ModelNumber = deviceInfo.ModelNumber,
                IsFirmwareSupported = Utils.IsFirmwareSupported(SupportedFirmwareMin, SupportedFirmwareMax,
                    deviceInfo.FirmwareMain)
            };

            // Unsupported firmware is still returned and connected; it only produces a warning.
            if (!returnValue.IsFirmwareSupported)
            {
                System.Diagnostics.Trace.TraceWarning(
                    "AMX Driver does not support Firmware " + deviceInfo.FirmwareMain + ". Firmware may not be fully compatible!");
            }

            // LastStatus is replaced on every successful scan, so it reflects the most recently
            // read device.
            LastStatus = AMXInstrumentStatus.CreateFromDeviceInfo(returnValue, deviceInfo);

            return returnValue;
        }

        internal override void AddVariableConnection(ISerialPortInfo portInfo)
        {
            // The device ID must hold "VID_x&PID_y\" with a backslash after the product ID; the
            // greedy groups match up to the last "&PID_" and the last backslash, so an ID without
            // a backslash is skipped.
            var regexVidPid = new Regex(@"VID_(?<vendorId>.+)&PID_(?<productId>.+)\\");
            var match = regexVidPid.Match(portInfo.DeviceId);

            if (!match.Success)
            {
                return;
            }
            var vendor = match.Groups["vendorId"];
            var product = match.Groups["productId"];

            // Vendor and product IDs are checked independently and case-insensitively, so any
            // listed vendor paired with any listed product counts as an AMX.
            if (!_usbVendorIds.Any(x => x.Equals(vendor.Value, StringComparison.OrdinalIgnoreCase)) ||
                !_usbProductIds.Any(x => x.Equals(product.Value, StringComparison.OrdinalIgnoreCase)))
            {
                return; // not recognized as AMX
            }

            // The device is queried only after the ID check, so unrelated serial ports are never
            // opened here.
            var instrumentInfo = TryGetInstrument(portInfo);

            // we have no serial number
            // or device didn't responds to GetDeviceInformation
            if (instrumentInfo is null || string.IsNullOrEmpty(instrumentInfo.SerialNumber))
            {
                return;
            }

            // silicon labs vid or dock pid
            var isDock = vendor.Value.Equals(_usbVendorIdDock, StringComparison.OrdinalIgnoreCase)
                || product.Value.Equals(_usbProductIdDock, StringComparison.OrdinalIgnoreCase);

            // At most one connection per serial number is kept; the comparison ignores case.
            var existingConnection = Connections.FirstOrDefault(x =>
                x.InstrumentSetupInformation.SerialNumber.Equals(instrumentInfo.SerialNumber, StringComparison.OrdinalIgnoreCase));


            if (existingConnection != null)
            {
                // dock was found after AMX was found
                // replace connection
                if (isDock)
                {
                    // A dock connection replaces any existing connection with the same serial
                    // number, including an earlier dock connection.
                    Connections.Remove(existingConnection);
                }
                else
                {
                    // When the connection already present came through the dock, the direct port
                    // is ignored, whatever order the ports are scanned in.
                    return; // AMX should never overwrite dock
                }
            }

            // add new connection
            CreateConnection(instrumentInfo);
        }
    }
}
