/*
 * Wraps a variable-driver connection as an instrument entry for the UI. At construction it copies
 * the port name, device name, serial number and firmware version from the connection into plain
 * properties, and it fixes the connection type to USB. A new instance starts connected and active.
 * Clearing IsConnected also clears IsActive, while setting it back to true leaves IsActive as it
 * is. The three string methods format the same fields for lists and status messages.
 */
using AN.Drivers.Variable.Info;
using AN.InstrumentManager.Common;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Translations;

namespace AN.InstrumentManager.UI.Instruments
{
    public class AutomatchicX : IInstrument
    {
        private bool _isConnected;

        #region Public properties

        public InstrumentType InstrumentType
        {
            get { return InstrumentType.AutomatchicX; }
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public string SerialNumber { get; set; }

        public string FirmwareVersion { get; set; }

        public string ConnectionType { get; set; }

        /// <summary>
        /// Read-only here: it is looked up in the application settings on every access, so a
        /// changed setting shows without a new instance.
        /// </summary>
        public string MinimumFirmwareVersion
        {
            get { return Properties.Settings.Default.AMX_MinimumFirmwareVersion; }
        }

        public bool IsConnected
        {
            get { return _isConnected; }
            // A disconnected instrument can never stay active, but reconnecting does not restore
            // IsActive, so whoever sets IsConnected back to true must also reactivate it if
            // needed.
            set
            {
                _isConnected = value;
                if (!_isConnected)
                {
                    IsActive = false;
                }
            }
        }

        public bool IsActive { get; set; }

        public bool? IsWiFiConfigured { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// With a null connection, or missing port or setup information, each ?. chain yields null,
        /// so the affected properties become null instead of throwing.
        /// </summary>
        public AutomatchicX(VariableConnection connection)
        {
            // The port name serves as Id, and ToShortString shows it after the serial number.
            Id = connection?.PortSettings?.PortName;
            Name = connection?.InstrumentSetupInformation?.DeviceName;
            SerialNumber = connection?.InstrumentSetupInformation?.SerialNumber;
            FirmwareVersion = connection?.InstrumentSetupInformation?.FirmwareVersion;

            ConnectionType = TranslationHelper.USB;

            // Dit gaat er van uit dat je verbinding hebt.
            _isConnected = true;
            IsActive = true;
            // Null means the WiFi state is not known; only an outside assignment sets it to true
            // or false.
            IsWiFiConfigured = null;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets the ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // example: Automatchic 5000X (EV-12345, USB)
            return TranslationHelper.AutomatchicXInstrument + " (" + SerialNumber + ", " + ConnectionType + ")";
        }

        /// <summary>
        /// Create a shortened version
        /// </summary>
        /// <returns></returns>
        public string ToShortString(bool isActive)
        {
            // example: EV-12345, USB, COM1
            if (!isActive)
                return SerialNumber + ", " + Id + ", " + ConnectionType;

            // example: Active: EV-12345, USB, COM1
            return TranslationHelper.Active + ": " + SerialNumber + ", " + Id + ", " + ConnectionType;
        }

        public string ToConnectedString()
        {
            // These are complete texts, not format strings, unlike the ones FractalInstrument
            // passes to string.Format.
            var connected = IsConnected ? TranslationHelper.AutomatchicXInstrumentConnected : TranslationHelper.AutomatchicXInstrumentDisconnected;
            // example: 'Automatchic 5000X hooked up to device. (EV-12345, USB)'
            // example: 'Automatchic 5000X connected to device. (EV-12345, USB)'
            return connected + " (" + SerialNumber + ", " + ConnectionType + ")";
        }
        #endregion
    }
}
