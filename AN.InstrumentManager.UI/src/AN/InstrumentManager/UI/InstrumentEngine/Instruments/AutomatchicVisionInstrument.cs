using System;
using System.Linq;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Exceptions;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.InstrumentEngine.Instruments.Interfaces;
using ColorResearch.Drivers.AutomatchicVision;
using ConnectionType = ColorResearch.Drivers.AutomatchicVision.ConnectionType;

namespace AN.InstrumentManager.UI.InstrumentEngine.Instruments
{
    /// <summary>
    /// Instrument implementation for Automatchic Vision
    /// </summary>
    /// <seealso cref="AN.InstrumentManager.UI.InstrumentEngine.Instruments.Interfaces.ISpectroInstrument" />
    public class AutomatchicVisionInstrument : ISpectroInstrument
    {
        private bool _isConnected;
        private IInstrumentDriver _driver;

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

        /// <summary>
        /// Gets the type of the instrument.
        /// </summary>
        /// <value>
        /// The type of the instrument.
        /// </value>
        public InstrumentType InstrumentType { get { return InstrumentType.AutomatchicVision; } }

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
                // Losing the connection always clears the active flag, so a disconnected
                // instrument never stays active; setting true leaves IsActive unchanged.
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

        /// <summary>
        /// Gets or sets a value indicating whether the device is WIFI configured.
        /// </summary>
        public bool? IsWiFiConfigured { get; set; }

        /// <summary>
        /// Minimum firmware version required.
        /// </summary>
        /// <value>
        /// The minimum version of the firmware.
        /// </value>
        public string MinimumFirmwareVersion
        {
            get { return Properties.Settings.Default.AMV_MinimumFirmwareVersion; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AutomatchicVisionInstrument"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="isConnected">if set to <c>true</c> [is connected].</param>
        /// <param name="driver">The driver used to get the instrument</param>
        public AutomatchicVisionInstrument(AutomatchicVisionConnection connection, bool isConnected, IInstrumentDriver driver)
        {
            // With a null connection the instance is left with all properties unset and no driver,
            // so calling Sync on it would fail when the driver is used.
            if (connection == null)
            {
                return;
            }

            Id = connection.Id;
            SerialNumber = connection.SerialNumber;
            Name = "AutomatchicVision - " + connection.SerialNumber;
            // FirmwareVersion is formatted from whatever value the connection holds, so it must
            // not be null at this point.
            FirmwareVersion = connection.FirmwareVersion.ToString();
            // Only a USB connection type shows the USB label; every other type is shown as WiFi.
            ConnectionType = (connection.ConnectionType == global::ColorResearch.Drivers.AutomatchicVision.ConnectionType.Usb) ? TranslationHelper.USB : TranslationHelper.WiFi;
            IsConnected = isConnected;
            // Set after IsConnected because that setter can only clear IsActive; a new instance
            // always starts inactive.
            IsActive = false;
            _driver = driver;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <param name="isActive">if set to <c>true</c> [is active].</param>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public string ToShortString(bool isActive)
        {
            return isActive
                ? TranslationHelper.Active + ": " + SerialNumber + ", " + Id + ", " + ConnectionType
                : SerialNumber + ", " + Id + ", " + ConnectionType;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public string ToConnectedString()
        {
            var text = IsConnected ? TranslationHelper.AutomatchicVisionInstrumentConnected : TranslationHelper.AutomatchicVisionInstrumentDisconnected;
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
                // The progress state is set before any device call so the driver sees the sync as
                // running while it reads and writes the worklist.
                SetSyncState(SyncState.Started);

                // The device's current worklist is read first and the new records are appended to
                // it, so records already on the device are sent back together with the new ones.
                var currentWorklist = GetWorklist();
                if (currentWorklist == null)
                {
                    throw new SyncWorklistException("Worklist could not be transferred to device with id: " + Id + " and serial: " + SerialNumber);
                }

                currentWorklist.WorklistRecords.AddRange(workList.WorklistRecords);
                // This instrument sends the V2 worklist format; the Fractal instrument uses
                // Construct instead.
                var transferWorklist = TransferWorklist(WorklistHelper.ConstructV2(currentWorklist));
                if (!transferWorklist)
                {
                    throw new SyncWorklistException("Worklist could not be transferred to device with id: " + Id + " and serial: " + SerialNumber);
                }

                // Completed is set only after the transfer reports success; any failure above falls
                // through to the catch, which sets Faulted.
                SetSyncState(SyncState.Completed);

                var measurements = new Worklist
                {
                    CreatedBy = currentWorklist.CreatedBy,
                    WorklistName = currentWorklist.WorklistName,
                    InstrumentID = currentWorklist.InstrumentID,
                    WorklistRecords = currentWorklist.WorklistRecords.Where(x => x.Measured).ToList()
                };

                return new SyncWorklistData
                {
                    SerialNumber = SerialNumber,
                    InstrumentType = InstrumentType.ToString(),
                    Worklist = measurements
                };
            }
            catch
            {
                // The error state is reported to the driver and the same exception is rethrown, so
                // callers still see the original failure.
                SetSyncState(SyncState.Faulted);
                throw;
            }
        }

        private bool SetSyncState(SyncState syncState)
        {
            return _driver.SetSynchronizeWorklistState(syncState);
        }

        private bool TransferWorklist(Worklist worklist)
        {
            return _driver.SetWorklist(worklist, true);
        }

        private Worklist GetWorklist()
        {
            // The driver must be pointed at this instrument before reading, since GetWorklist
            // takes no instrument argument.
            _driver.SetActiveInstrument(Id);
            return _driver.GetWorklist();
        }
    }
}
