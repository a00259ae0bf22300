using AN.InstrumentManager.Common.Enums;

namespace AN.InstrumentManager.Common.Contracts
{
    /// <summary>
    /// Common state of any connected device, whether a color instrument or a scale.
    /// </summary>
    public interface IInstrument
    {
        /// <summary>
        ///     Instrument identifier
        /// </summary>
        string Id { get; set; }

        /// <summary>
        ///     Gets or sets the instrument name.
        /// </summary>
        /// <value>
        ///     The instrument name.
        /// </value>
        string Name { get; set; }

        /// <summary>
        ///     Gets or sets the instrument serial number.
        /// </summary>
        /// <value>
        ///     The instrument serial number.
        /// </value>
        string SerialNumber { get; set; }

        /// <summary>
        ///     Gets or sets the firmware version of instrument.
        /// </summary>
        /// <value>
        ///     The firmware version of instrument.
        /// </value>
        string FirmwareVersion { get; set; }

        /// <summary>
        /// Read-only; set by the implementation.
        /// </summary>
        string MinimumFirmwareVersion { get; }

        /// <summary>
        ///     Gets or sets the connection type.
        /// </summary>
        /// <value>
        ///     The connection type.
        /// </value>
        string ConnectionType { get; set; }

        /// <summary>
        ///     Gets the instrument type.
        /// </summary>
        /// <value>
        ///     The instrument type.
        /// </value>
        InstrumentType InstrumentType { get; }

        /// <summary>
        ///     Gets or sets the connection status.
        /// </summary>
        /// <value>
        ///     The connection status.
        /// </value>
        bool IsConnected { get; set; }

        /// <summary>
        ///     Gets or sets the active state.
        /// </summary>
        /// <value>
        ///     The active state.
        /// </value>
        bool IsActive { get; set; }

        /// <summary>
        /// Null means the Wi-Fi setting is not known.
        /// </summary>
        bool? IsWiFiConfigured { get; set; }

        string ToShortString(bool isActive);

        string ToConnectedString();
    }
}
