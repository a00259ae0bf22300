/*
 * Adapts a Fractal ICanConnect device to IInstrument. Id, name and serial number are derived from
 * the device's make, model and instrument id, and the instrument type is looked up by model name.
 * Catalog number and firmware version are taken from the device's DriverVersions pairs. The device
 * reference is kept in FractalDevice. Clearing IsConnected clears IsActive, and ToString and
 * ToConnectedString insert InstrumentType into translated format strings.
 */
using SELROTEC.DDC.Fractal;
using SELROTEC.DDC.Fractal.Instruments;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Translations;
using System.Linq;
using SELROTEC.DDC.Fractal.Interfaces;

namespace AN.InstrumentManager.UI.Instruments
{
    public class FractalInstrument : IInstrument
    {
        #region Fields

        private bool _isConnected;

        #endregion

        #region Constructor

        public FractalInstrument(ICanConnect device)
        {
            FractalDevice = device;
            // Joins model and instrument id with " - ", so model M and id 42 give "M - 42"; the
            // short string shows this value alone when the instrument is not active.
            Id = $"{device.Model} - {device.InstrumentId}";
            Name = $"{device.Make} - {device.Model}";
            SerialNumber = device.InstrumentId;
            // The instrument type is resolved from the model text only, so two makes sharing a
            // model name map to the same type.
            InstrumentType = InstrumentTypeHelper.GetByName(device.Model);
            ConnectionType = TranslationHelper.USB;
            // This goes through the setter, and IsActive is never set true here, so a new instance
            // always starts inactive whether or not the device is connected.
            IsConnected = device.Connected;

            // validate Device settings
            foreach (var driverVersion in device.DriverVersions.Where(valuePair => valuePair.Key == "CatalogNr"))
            {
                this.CatalogNumber = driverVersion.Value.ToString();
            }
            // The same rule applies to "Firmware": the last match wins, and FirmwareVersion stays
            // null when there is no match.
            foreach (var driverVersion in device.DriverVersions.Where(valuePair => valuePair.Key == "Firmware"))
            {
                this.FirmwareVersion = driverVersion.Value.ToString();
            }
        }

        #endregion

        #region Properties

        public ICanConnect FractalDevice { get; protected set; }

        public string Id { get; set; }

        public string Name { get; set; }

        public string SerialNumber { get; set; }

        public string CatalogNumber { get; set; }

        public string FirmwareVersion { get; set; }

        /// <summary>
        /// The constructor leaves this null; it only has a value if assigned from outside.
        /// </summary>
        public string MinimumFirmwareVersion { get; set; }

        public string ConnectionType { get; set; }

        public InstrumentType InstrumentType { get; set; }

        public bool IsConnected
        {
            get { return _isConnected; }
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

        #endregion

        #region Methods

        /// <summary>
        /// Gets the ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // e.g. Variable Autoscan 400 (60470614)
            return string.Format(TranslationHelper.InstrumentConnected, InstrumentType) + " (" + SerialNumber + ")";
        }

        /// <summary>
        /// Returns information about connection type and such.
        /// </summary>
        /// <returns></returns>
        public string ToShortString(bool isActive)
        {
            // e.g. Active: USB1
            return !isActive ? this.Id ?? string.Empty : $"{TranslationHelper.Active}: {this.Id}, {this.ConnectionType}";
        }

        public string ToConnectedString()
        {
            // Both texts are format strings that take InstrumentType as their argument; ToString
            // always uses the connected text, whatever the state.
            var connectedString = IsConnected ? TranslationHelper.InstrumentConnected : TranslationHelper.InstrumentDisconnected;
            return string.Format(connectedString, InstrumentType) + " (" + SerialNumber + ")";
        }

        /// <summary>
        /// Left null by the constructor, meaning the WiFi state is not known.
        /// </summary>
        public bool? IsWiFiConfigured { get; set; }
        #endregion
    }
}
