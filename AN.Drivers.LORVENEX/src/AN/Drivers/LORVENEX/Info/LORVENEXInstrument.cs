using System;

namespace AN.Drivers.LORVENEX.Info
{
    /// <summary>
    /// This class holds all instrument info of the BYKmac
    /// </summary>
    public class LORVENEXInstrument
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LORVENEXInstrument"/> class.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="catalogNumber">The catalog number.</param>
        /// <param name="bootloaderVersion">The bootloader version.</param>
        /// <param name="firmwareVersion">The firmware version.</param>
        /// <param name="fpgaVersion">The FPGA version.</param>
        /// <param name="activeFirmware">The active firmware</param>
        /// <param name="camera">The camera.</param>
        /// <param name="optics">The optics.</param>
        /// <param name="instrumentID">The instrument identifier.</param>
        /// <param name="type">The type.</param>
        /// <param name="subType">The sub type.</param>
        public LORVENEXInstrument(int serialNumber, string catalogNumber, string bootloaderVersion,
                             string firmwareVersion, string fpgaVersion, Enums.ActiveFirmware activeFirmware,
                             string camera, string optics, string instrumentID, byte type, byte subType)
        {
            // Values are assigned unchecked, in constructor parameter order.
            SerialNumber = serialNumber;
            CatalogNumber = catalogNumber;
            BootloaderVersion = bootloaderVersion;
            FirmwareVersion = firmwareVersion;
            FPGAVersion = fpgaVersion;
            ActiveFirmware = activeFirmware;
            // The camera and optics arguments are stored as CameraVersion and OpticsVersion.
            CameraVersion = camera;
            OpticsVersion = optics;
            InstrumentID = instrumentID;
            Type = type;
            SubType = subType;
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        /// <value>The serial number.</value>
        public int SerialNumber { get; private set; }

        /// <summary>
        /// Gets the catalog number.
        /// </summary>
        /// <value>The catalog number.</value>
        public string CatalogNumber { get; private set; }

        /// <summary>
        /// Gets the bootloader version.
        /// </summary>
        /// <value>The bootloader version.</value>
        public string BootloaderVersion { get; private set; }

        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        /// <value>The firmware version.</value>
        public string FirmwareVersion { get; private set; }

        /// <summary>
        /// Gets the FPGA version.
        /// </summary>
        /// <value>The FPGA version.</value>
        public string FPGAVersion { get; private set; }

        /// <summary>
        /// Gets the firmware that is currently running on the instrument
        /// </summary>
        /// <value>The active firmware.</value>
        public Enums.ActiveFirmware ActiveFirmware { get; private set; }

        /// <summary>
        /// Gets the camera version.
        /// </summary>
        /// <value>The camera version.</value>
        public string CameraVersion { get; private set; }

        /// <summary>
        /// Gets the optics version.
        /// </summary>
        /// <value>The optics version.</value>
        public string OpticsVersion { get; private set; }

        /// <summary>
        /// Gets the instrument identifier.
        /// </summary>
        /// <value>The instrument identifier.</value>
        public string InstrumentID { get; private set; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public byte Type { get; private set; }

        /// <summary>
        /// Gets the sub type.
        /// </summary>
        /// <value>The sub type.</value>
        public byte SubType { get; private set; }
    }
}
