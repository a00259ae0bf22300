/*
 * Holds the identity and version details parsed from an instrument-info reply. Each property is
 * assigned once in the constructor and has a private setter, so callers can only read it.
 */
namespace AN.Drivers.LORVENEX.Info {
    public class BYKmacInstrument {
        /// <summary>
        /// The parameter order differs from the property order below. GetInstrumentInfoCommand
        /// passes arguments by position, so reordering these parameters would silently move values
        /// between properties. The camera and optics parameters fill CameraVersion and
        /// OpticsVersion.
        /// </summary>
        public BYKmacInstrument(int serialNumber, string catalogNumber, string bootloaderVersion, string firmwareVersion,
            string fpgaVersion, Enums.ActiveFirmware activeFirmware, string camera, string optics, string instrumentID, byte type, byte subType) {
            SerialNumber = serialNumber;
            CatalogNumber = catalogNumber;
            BootloaderVersion = bootloaderVersion;
            FirmwareVersion = firmwareVersion;
            FPGAVersion = fpgaVersion;
            ActiveFirmware = activeFirmware;
            CameraVersion = camera;
            OpticsVersion = optics;
            InstrumentID = instrumentID;
            Type = type;
            SubType = subType;
        }

        public int SerialNumber { get; private set; }
        public string CatalogNumber { get; private set; }
        public string BootloaderVersion { get; private set; }
        public string FirmwareVersion { get; private set; }
        public string FPGAVersion { get; private set; }
        public Enums.ActiveFirmware ActiveFirmware { get; private set; }
        public string CameraVersion { get; private set; }
        public string OpticsVersion { get; private set; }
        public string InstrumentID { get; private set; }
        public byte Type { get; private set; }
        public byte SubType { get; private set; }
    }
}
