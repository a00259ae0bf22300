using System;
using System.Linq;
using SELROTEC.DDC.Fractal;
using SELROTEC.DDC.Fractal.Instruments;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Exceptions;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.InstrumentEngine.Instruments.Interfaces;

namespace AN.InstrumentManager.UI.InstrumentEngine.Instruments
{
    /// <summary>
    /// Instrument implementation for Fractal
    /// </summary>
    /// <seealso cref="AN.InstrumentManager.UI.InstrumentEngine.Instruments.Interfaces.ISpectroInstrument" />
    public class FractalInstrument : ISpectroInstrument
    {
        private readonly IInstrumentDriver _driver;
        private bool _isConnected;

        public FractalInstrument(ICanConnect device, IInstrumentDriver driver)
        {
            _driver = driver;
            FractalDevice = device;
            // The id combines model and instrument id, for example model X and id 123 give "X -
            // 123"; it is also the key passed to SetActiveInstrument.
            Id = device.Model + " - " + device.InstrumentId;
            Name = device.Make + " - " + device.Model;
            SerialNumber = device.InstrumentId;
            ConnectionType = TranslationHelper.USB;
            // When the device reports it is not connected this also clears IsActive, and the next
            // line then sets it to true anyway, so a new instance always starts active.
            IsConnected = device.Connected;
            IsActive = true;
            // If several entries share the key, the last one wins; with none the catalog number
            // stays null.
            foreach (var valuePair in device.DriverVersions.Where(valuePair => valuePair.Key == "CatalogNr"))
            {
                CatalogNumber = valuePair.Value.ToString();
            }
            // Same rule as above: the last Firmware entry wins, and FirmwareVersion stays null
            // when there is none.
            foreach (var valuePair in device.DriverVersions.Where(valuePair => valuePair.Key == "Firmware"))
            {
                FirmwareVersion = valuePair.Value.ToString();
            }
        }

        public ICanConnect FractalDevice { get; protected set; }

        /// <summary>
        ///     Gets or sets the identifier.
        /// </summary>
        /// <value>
        ///     The identifier.
        /// </value>
        public string Id { get; set; }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        /// <value>
        ///     The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        ///     Gets or sets the serial number.
        /// </summary>
        /// <value>
        ///     The serial number.
        /// </value>
        public string SerialNumber { get; set; }

        /// <summary>
        ///     Gets or sets the catalog number.
        /// </summary>
        /// <value>
        ///     The catalog number.
        /// </value>
        public string CatalogNumber { get; set; }

        /// <summary>
        ///     Gets or sets the firmware version.
        /// </summary>
        /// <value>
        ///     The firmware version.
        /// </value>
        public string FirmwareVersion { get; set; }

        /// <summary>
        ///     Gets or sets the minimum firmware version.
        /// </summary>
        /// <value>
        ///     The minimum firmware version.
        /// </value>
        public string MinimumFirmwareVersion { get; set; }

        /// <summary>
        ///     Gets or sets the type of the connection.
        /// </summary>
        /// <value>
        ///     The type of the connection.
        /// </value>
        public string ConnectionType { get; set; }

        /// <summary>
        ///     Gets the type of the instrument.
        /// </summary>
        /// <value>
        ///     The type of the instrument.
        /// </value>
        public InstrumentType InstrumentType => InstrumentType.Fractal;

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is connected.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is connected; otherwise, <c>false</c>.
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
        ///     Gets or sets a value indicating whether this instance is active.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsActive { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the device is WIFI configured.
        /// </summary>
        public bool? IsWiFiConfigured { get; set; }


        /// <summary>
        ///     Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        ///     A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format(TranslationHelper.InstrumentConnected, InstrumentType) + " (" + SerialNumber + ")";
        }

        /// <summary>
        ///     Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <param name="isActive">if set to <c>true</c> [is active].</param>
        /// <returns>
        ///     A <see cref="string" /> that represents this instance.
        /// </returns>
        public string ToShortString(bool isActive)
        {
            // The inactive form shows only the id, falling back to an empty string when the id is
            // null.
            return isActive ? TranslationHelper.Active + ": " + Id + ", " + ConnectionType : Id ?? "";
        }

        /// <summary>
        ///     Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>
        ///     A <see cref="string" /> that represents this instance.
        /// </returns>
        public string ToConnectedString()
        {
            // The translated text is a format string that takes the instrument type as its first
            // argument.
            return string.Format(IsConnected ? TranslationHelper.InstrumentConnected : TranslationHelper.InstrumentDisconnected, InstrumentType) + " (" + SerialNumber + ")";
        }

        /// <summary>
        /// Synchronisation method for the sync worklist
        /// </summary>
        /// <param name="workList">A worklist.</param>
        /// <returns>
        /// Transfer result for synchronisation
        /// </returns>
        public SyncWorklistData Sync(Worklist workList)
        {
            try
            {
                // The progress state is set before any device call so the driver sees the sync as
                // running while it reads and writes the worklist.
                SetSyncState(SyncState.Started);

                // The device's current worklist is read first and the new records are appended to
                // it, so the transfer carries the existing records plus the new ones.
                var currentWorklist = GetWorklist();
                if (currentWorklist == null)
                {
                    throw new SyncWorklistException("Worklist could not be transferred to device with id: " + Id + " and serial: " + SerialNumber);
                }

                currentWorklist.WorklistRecords.AddRange(workList.WorklistRecords);
                // This instrument uses the Construct format; the Automatchic Vision instrument
                // sends the V2 format instead.
                var transferWorklist = TransferWorklist(WorklistHelper.Construct(currentWorklist));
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
