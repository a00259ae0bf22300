using AN.Drivers.Variable;
using AN.Drivers.Variable.Interfaces;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.InstrumentEngine.Drivers;
using AN.InstrumentManager.UI.InstrumentEngine.Instruments.Interfaces;
using System;
using AN.InstrumentManager.Common.Exceptions;

namespace AN.InstrumentManager.UI.InstrumentEngine.Instruments
{
    /// <summary>
    /// Instrument implementation for Automatchic X
    /// </summary>
    /// <seealso cref="AN.InstrumentManager.UI.InstrumentEngine.Instruments.Interfaces.ISpectroInstrument" />
    public class AutomatchicX : ISpectroInstrument
    {
        public string MinimumFirmwareVersion => Properties.Settings.Default.AMX_MinimumFirmwareVersion;
        public InstrumentType InstrumentType => InstrumentType.AutomatchicX;

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        /// <value>
        /// The serial number.
        /// </value>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the firmware version.
        /// </summary>
        /// <value>
        /// The firmware version.
        /// </value>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Gets or sets the type of the connection.
        /// </summary>
        /// <value>
        /// The type of the connection.
        /// </value>
        public string ConnectionType { get; set; }

        private bool _isConnected;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is connected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is connected; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsActive { get; set; }

        private readonly IVariableConnection _connection;
        private readonly ISpectroDriver _automatchicXDriver;
        private readonly IInstrumentEngine _instrumentEngine;

        /// <summary>
        /// Gets or sets a value indicating whether the device is WIFI configured.
        /// </summary>
        public bool? IsWiFiConfigured { get; set; }

        public AutomatchicX(IVariableConnection connection, ISpectroDriver automatchicXDriver)
        {
            // A null connection and a connection with no setup information are both rejected here,
            // so the null-conditional reads below cannot fail on them.
            if (connection?.InstrumentSetupInformation == null)
            {
                // The argument passed is taken as the parameter name, so this text shows up as
                // ParamName and not as the exception message.
                throw new ArgumentNullException("Connection setup information is null");
            }
            if (automatchicXDriver == null)
            {
                throw new ArgumentNullException("Driver is null");
            }
            // The port name doubles as the instrument id and is the key passed to the driver in
            // Sync; it is null when the connection has no port settings.
            Id = connection.PortSettings?.PortName;
            Name = connection.InstrumentSetupInformation?.DeviceFullModelName;
            SerialNumber = connection.InstrumentSetupInformation?.SerialNumber;
            FirmwareVersion = connection.InstrumentSetupInformation?.FirmwareVersion;
            ConnectionType = TranslationHelper.USB;
            // The field is set directly, skipping the IsConnected setter, since connecting needs
            // no deactivation; unlike the other instruments this one starts active.
            _isConnected = true;
            IsActive = true;
            // Null means the WiFi state is unknown; this instrument is always reported as USB.
            IsWiFiConfigured = null;
            _automatchicXDriver = automatchicXDriver;
        }


        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return TranslationHelper.AutomatchicXInstrument + " (" + SerialNumber + ", " + ConnectionType + ")";
        }


        /// <summary>
        /// Returns a <see cref="string"/> that represents this instance.
        /// </summary>
        /// <param name="isActive">if set to <c>true</c> [is active].</param>
        /// <returns>A <see cref="string"/> that represents this instance.</returns>
        public string ToShortString(bool isActive)
        {
            return isActive
                ? TranslationHelper.Active + ": " + SerialNumber + ", " + Id + ", " + ConnectionType
                : SerialNumber + ", " + Id + ", " + ConnectionType;
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="string"/> that represents this instance.</returns>
        public string ToConnectedString()
        {
            var text = IsConnected ? TranslationHelper.AutomatchicXInstrumentConnected : TranslationHelper.AutomatchicXInstrumentDisconnected;
            return text + " (" + SerialNumber + ", " + ConnectionType + ")";
        }


        /// <summary>
        /// Worklist transfer driven behavior.
        /// </summary>
        /// <param name="workList">The work list.</param>
        /// <returns>
        /// Worklist transfer result
        /// </returns>
        public SyncWorklistData Sync(Worklist workList)
        {
            try
            {
                // The driver does the full exchange for this id and returns the resulting
                // worklist, which is passed back as is.
                var transactionResult = _automatchicXDriver.SyncWorkList(Id, workList);

                return new SyncWorklistData
                {
                    InstrumentType = InstrumentType.AutomatchicX.ToString(),
                    SerialNumber = SerialNumber,
                    Worklist = transactionResult
                };
            }
            catch (Exception)
            {
                return new SyncWorklistData
                {
                    InstrumentType = InstrumentType.AutomatchicX.ToString(),
                    SerialNumber = SerialNumber,
                    Exception = new OperationCanceledException($"Failed to transfer worklist to device.")
                };
            }
        }
    }
}
