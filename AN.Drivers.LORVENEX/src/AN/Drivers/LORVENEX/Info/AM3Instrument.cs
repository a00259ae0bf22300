using System;

#pragma warning disable 1591

namespace AN.Drivers.LORVENEX.Info
{
    /// <summary>
    /// This class holds all instrument info of the AM3
    /// </summary>
    public class AM3Instrument
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AM3Instrument" /> class.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="catalogNumber">The catalog number.</param>
        /// <param name="bootloaderVersion">The bootloader version.</param>
        /// <param name="firmwareVersion">The firmware version.</param>
        /// <param name="instrumentID">The instrument identifier.</param>
        /// <param name="type">The type.</param>
        /// <param name="subType">The sub type.</param>
        /// <param name="activeFirmware">The active firmware</param>
        /// <param name="mechanicalOpticsVersion">Actuation- and optic version</param>
        public AM3Instrument(int serialNumber,
                             string catalogNumber,
                             string bootloaderVersion,
                             string firmwareVersion,
                             string instrumentID,
                             byte type,
                             byte subType,
                             Enums.ActiveFirmware activeFirmware,
                             string mechanicalOpticsVersion)
        {
            // Values are stored exactly as passed; no argument is checked, so null or empty
            // strings are kept and exposed as they are.
            SerialNumber = serialNumber;
            CatalogNumber = catalogNumber;
            BootloaderVersion = bootloaderVersion;
            FirmwareVersion = firmwareVersion;
            InstrumentID = instrumentID;
            Type = type;
            SubType = subType;
            // The properties have private setters, so an instance cannot change after
            // construction; a changed firmware state needs a new instance.
            ActiveFirmware = activeFirmware;
            // Stored under a name that differs from the constructor parameter; callers read it
            // back as MechOpticsVersion.
            MechOpticsVersion = mechanicalOpticsVersion;
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        /// <value>
        /// The serial number.
        /// </value>
        public int SerialNumber { get; private set; }

        /// <summary>
        /// Gets the catalog number.
        /// </summary>
        /// <value>
        /// The catalog number.
        /// </value>
        public string CatalogNumber { get; private set; }

        /// <summary>
        /// Gets the bootloader version.
        /// </summary>
        /// <value>
        /// The bootloader version.
        /// </value>
        public string BootloaderVersion { get; private set; }

        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        /// <value>
        /// The firmware version.
        /// </value>
        public string FirmwareVersion { get; private set; }

        /// <summary>
        /// Gets the instrument identifier.
        /// </summary>
        /// <value>
        /// The instrument identifier.
        /// </value>
        public string InstrumentID { get; private set; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public byte Type { get; private set; }

        /// <summary>
        /// Gets the sub type.
        /// </summary>
        /// <value>
        /// The sub type.
        /// </value>
        public byte SubType { get; private set; }

        /// <summary>
        /// Gets the firmware that is currently running on the instrument
        /// </summary>
        /// <value>
        /// The active firmware.
        /// </value>
        public Enums.ActiveFirmware ActiveFirmware { get; private set; }

        /// <summary>
        /// Version of top- and bottom actuation plus optics
        /// </summary>
        public string MechOpticsVersion { get; private set; }
    }
}
