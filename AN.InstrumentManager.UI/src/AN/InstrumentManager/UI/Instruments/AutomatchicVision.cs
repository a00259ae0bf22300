/*
 * Holds the identity and connection state of one AutomatchicVision instrument, copied from a
 * driver connection object. The constructor maps connection fields to plain properties and turns
 * the USB or other connection kind into translated text. The string methods format those values
 * for display.
 */
using AN.InstrumentManager.Common.Contracts;
using ColorResearch.Drivers.AutomatchicVision;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Properties;

namespace AN.InstrumentManager.UI.Instruments
{
    public class AutomatchicVision : IInstrument
    {
        private bool _isConnected;
        public string Id { get; set; }
        public string Name { get; set; }
        public string SerialNumber { get; set; }
        public string FirmwareVersion { get; set; }
        public string ConnectionType { get; set; }
        public InstrumentType InstrumentType => InstrumentType.AutomatchicVision;

        /// <summary>
        /// Setting this to false also clears IsActive, so a disconnect always drops the active
        /// flag. Setting it to true leaves IsActive unchanged.
        /// </summary>
        public bool IsConnected
        {
            get => _isConnected;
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
        /// <summary>
        /// Read from application settings on each access, not stored per instrument.
        /// </summary>
        public string MinimumFirmwareVersion => Settings.Default.AMV_MinimumFirmwareVersion;

        public AutomatchicVision(AutomatchicVisionConnection connection, bool isConnected)
        {
            // A null connection leaves every property at its default: null strings and false for
            // IsConnected and IsActive.
            if (connection == null)
            {
                return;
            }

            Id = connection.Id;
            SerialNumber = connection.SerialNumber;
            Name = connection.InstrumentName;
            FirmwareVersion = connection.FirmwareVersion.ToString();
            // Only Usb maps to the USB text, and every other connection kind is shown as WiFi.
            ConnectionType = connection.ConnectionType == ColorResearch.Drivers.AutomatchicVision.ConnectionType.Usb ? TranslationHelper.USB : TranslationHelper.WiFi;
            IsConnected = isConnected;
            // This runs after IsConnected, so a new instrument always starts inactive even when it
            // is connected.
            IsActive = false;
        }

        public override string ToString()
        {
            return $"{TranslationHelper.AutomatchicVisionInstrument} ({SerialNumber}, {ConnectionType})";
        }

        public string ToShortString(bool isActive)
        {
            // Only the active form gets the translated "Active" prefix. Both forms list serial
            // number, Id and connection type.
            return isActive ? $"{TranslationHelper.Active}: {SerialNumber}, {Id}, {ConnectionType}" : $"{SerialNumber}, {Id}, {ConnectionType}";
        }

        public string ToConnectedString()
        {
            var caption = IsConnected ? TranslationHelper.AutomatchicVisionInstrumentConnected : TranslationHelper.AutomatchicVisionInstrumentDisconnected;
            return $"{caption} ({SerialNumber}, {ConnectionType})";
        }
    }
}
