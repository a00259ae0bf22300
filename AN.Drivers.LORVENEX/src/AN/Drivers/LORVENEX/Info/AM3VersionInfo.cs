using System.Diagnostics;
#pragma warning disable 1591

namespace AN.Drivers.LORVENEX.Info
{
    /// <summary>
    /// This class holds firmware version info of the AM3
    /// </summary>
    [DebuggerDisplay("{FirmwareMajor}.{FirmwareMinor}.{FirmwareRevision}")]
    public class AM3VersionInfo
    {
        /// <summary>
        /// Gets the major firmware.
        /// </summary>
        /// <value>
        /// The firmware major.
        /// </value>
        public int FirmwareMajor { get; private set; }

        /// <summary>
        /// Gets the minor firmware.
        /// </summary>
        /// <value>
        /// The firmware minor.
        /// </value>
        public int FirmwareMinor { get; private set; }

        /// <summary>
        /// Gets the firmware revision.
        /// </summary>
        /// <value>
        /// The firmware revision.
        /// </value>
        public int FirmwareRevision { get; private set; }

        /// <summary>
        /// Gets the major bootloader version.
        /// </summary>
        /// <value>
        /// The bootloader major.
        /// </value>
        public int BootloaderMajor { get; private set; }

        /// <summary>
        /// Gets the minor bootloader version.
        /// </summary>
        /// <value>
        /// The bootloader minor.
        /// </value>
        public int BootloaderMinor { get; private set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="AM3VersionInfo"/> class.
        /// </summary>
        /// <param name="fwMajor">The fw major.</param>
        /// <param name="fwMinor">The fw minor.</param>
        /// <param name="fwRevision">The fw revision.</param>
        /// <param name="bootloaderMajor">The bootloader major.</param>
        /// <param name="bootloaderMinor">The bootloader minor.</param>
        public AM3VersionInfo(int fwMajor, int fwMinor, int fwRevision, int bootloaderMajor, int bootloaderMinor)
        {
            // No range check: negative or out-of-order values are stored and formatted as given.
            FirmwareMajor = fwMajor;
            FirmwareMinor = fwMinor;
            FirmwareRevision = fwRevision;
            BootloaderMajor = bootloaderMajor;
            BootloaderMinor = bootloaderMinor;
        }

        /// <summary>
        /// Convert version fields to formatted string
        /// </summary>
        /// <returns>formatted version string</returns>
        public string ToFormattedString()
        {
            // Bootloader numbers follow the firmware ones in a single dotted string, so 2.1.7 with
            // bootloader 1.3 gives "2.1.7.1.3". The DebuggerDisplay shows only the first three
            // parts.
            return string.Format("{0}.{1}.{2}.{3}.{4}", FirmwareMajor, FirmwareMinor, FirmwareRevision, BootloaderMajor,
                                 BootloaderMinor);
        }
    }
}
