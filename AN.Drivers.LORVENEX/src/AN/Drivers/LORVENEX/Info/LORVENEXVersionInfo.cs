#pragma warning disable 1591

namespace AN.Drivers.LORVENEX.Info
{
    /// <summary>
    /// This class holds firmware version info of the BYKmac
    /// </summary>
    public class LORVENEXVersionInfo
    {
        /// <summary>
        /// Gets the major firmware.
        /// </summary>
        /// <value>The firmware major.</value>
        public int FirmwareMajor { get; private set; }

        /// <summary>
        /// Gets the minor firmware.
        /// </summary>
        /// <value>The firmware minor.</value>
        public int FirmwareMinor { get; private set; }

        /// <summary>
        /// Gets the firmware revision.
        /// </summary>
        /// <value>The firmware revision.</value>
        public int FirmwareRevision { get; private set; }

        /// <summary>
        /// Gets the FPGA major.
        /// </summary>
        /// <value>The FPGA major.</value>
        public int FPGAMajor { get; private set; }

        /// <summary>
        /// Gets the FPGA minor.
        /// </summary>
        /// <value>The FPGA minor.</value>
        public int FPGAMinor { get; private set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="LORVENEXVersionInfo"/> class.
        /// </summary>
        /// <param name="fwMajor">The fw major.</param>
        /// <param name="fwMinor">The fw minor.</param>
        /// <param name="fwRevision">The fw revision.</param>
        /// <param name="fpgaMajor">The FPGA major.</param>
        /// <param name="fpgaMinor">The FPGA minor.</param>
        public LORVENEXVersionInfo(int fwMajor, int fwMinor, int fwRevision, int fpgaMajor, int fpgaMinor)
        {
            // As in AM3VersionInfo, except the last two fields are FPGA numbers rather than
            // bootloader numbers.
            FirmwareMajor = fwMajor;
            FirmwareMinor = fwMinor;
            FirmwareRevision = fwRevision;
            FPGAMajor = fpgaMajor;
            FPGAMinor = fpgaMinor;
        }

        /// <summary>
        /// Convert version fields to formatted string
        /// </summary>
        /// <returns>formatted version string</returns>
        public string ToFormattedString()
        {
            // With 3.0.12 and FPGA 1.4 this gives "3.0.12.1.4", and nothing marks where the FPGA
            // part begins.
            return string.Format("{0}.{1}.{2}.{3}.{4}", FirmwareMajor, FirmwareMinor, FirmwareRevision, FPGAMajor,
                                 FPGAMinor);
        }
    }
}
