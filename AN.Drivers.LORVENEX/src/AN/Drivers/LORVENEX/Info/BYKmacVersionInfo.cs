/*
 * Holds five integer version components, three for the firmware and two for the FPGA, all set once
 * through the constructor.
 */
namespace AN.Drivers.LORVENEX.Info {
    public class BYKmacVersionInfo {
        public int FirmwareMajor { get; private set; }
        public int FirmwareMinor { get; private set; }
        public int FirmwareRevision { get; private set; }
        public int FPGAMajor { get; private set; }
        public int FPGAMinor { get; private set; }
        public BYKmacVersionInfo(int fwMajor, int fwMinor, int fwRevision, int fpgaMajor, int fpgaMinor) {
            FirmwareMajor = fwMajor;
            FirmwareMinor = fwMinor;
            FirmwareRevision = fwRevision;
            FPGAMajor = fpgaMajor;
            FPGAMinor = fpgaMinor;
        }

        /// <summary>
        /// Joins all five numbers with dots, firmware first and then FPGA. Firmware 1.2.3 with FPGA
        /// 4.5 prints as 1.2.3.4.5, and nothing marks where one group ends and the other begins.
        /// </summary>
        public string ToFormattedString() {
            return string.Format("{0}.{1}.{2}.{3}.{4}", FirmwareMajor, FirmwareMinor, FirmwareRevision, FPGAMajor, FPGAMinor);
        }
    }
}
