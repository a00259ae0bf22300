/*
 * Keeps a live list of vision instruments gathered from three sources: stored connections that
 * have a TCP address, devices reported by the discovery service whose manufacturer and model
 * match, and manual connections added, edited or deleted by the caller. Every instrument passes
 * through RegisterConnection, which subscribes to its connect and disconnect events, requests its
 * status, adds it to Instruments and raises ConnectionChanged; DeregisterConnection undoes the
 * subscription and list entry. The instrument connect and disconnect handlers set or clear
 * ActiveInstrument, and GetInstruments reselects it among connected instruments. Manual changes
 * are dispatched to the store and awaited before the in-memory list is changed. Dispose detaches
 * the discovery event handlers.
 */
using AN.InstrumentManager.Common;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.EventArgs;
using AN.InstrumentManager.UI.DeviceDiscovery;
using AN.InstrumentManager.UI.DeviceDiscovery.Models;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.InstrumentEngine.Instruments;
using AN.InstrumentManager.UI.Stores;
using AN.InstrumentManager.UI.Stores.Instrument.Actions;
using GalaSoft.MvvmLight.Ioc;
using RENNEDOR.Vision.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using AN.IM.Shared.Logger;
using AN.InstrumentManager.UI.Stores.Extensions;

namespace AN.InstrumentManager.UI.InstrumentEngine.Drivers
{
    /// <summary>
    /// RENNEDOR Vision device driver for Sartorius RENNEDOR.Vision instruments.
    /// Handles device discovery and manual connections of multiple instruments.
    /// </summary>
    public class RENNEDORVisionDriver : IPMAVisionDriver, IDisposable
    {
        /// <summary>
        /// Resolved from the SimpleIoc container when the field is initialised, before the
        /// constructor body runs, so IStoreManager must already be registered when the driver is
        /// created.
        /// </summary>
        private readonly IStoreManager _storeManager = SimpleIoc.Default.GetInstance<IStoreManager>();
        private readonly ILogger _logger;

        /// <summary>
        /// Stored connections are registered before discovery is set up. Entries without a
        /// TcpAddress are skipped here, but their names can still be reused by serial number when a
        /// matching device is discovered.
        /// </summary>
        public RENNEDORVisionDriver(ILogger logger)
        {
            _logger = logger;
            var instruments = _storeManager.GetStore().InstrumentStore.GetRennedorVisionInstruments();
            foreach (var instrument in instruments)
            {
                if (instrument.TcpAddress == null)
                {
                    continue;
                }

                // Stored connections use the store Id as the instrument Id and are not marked
                // IsDiscovered, so later discovery and loss events for the same serial number
                // leave them untouched.
                var visionInstrument = new RENNEDORVisionInstrument(instrument.Id.ToString(), instrument.Name, instrument.TcpAddress, _logger);
                RegisterConnection(visionInstrument);
            }

            SetupDeviceDiscovery();
        }

        public IList<IInstrument> Instruments { get; set; } = new List<IInstrument>();

        public string DisplayName => "Sartorius RENNEDOR Vision";

        public InstrumentType InstrumentType => InstrumentType.RENNEDORVisionScale;

        public string ImageName => "RENNEDORVisionScale";

        public ConnectionStateError ConnectionStateError { get; set; }

        public IInstrument ActiveInstrument { get; set; }

        public event EventHandler<InstrumentEventArgs> ConnectionChanged;

        private void SetupDeviceDiscovery()
        {
            var discovery = SimpleIoc.Default.GetInstance<IDiscoveryService>();

            // Devices found before this driver existed are replayed first, then the handlers are
            // attached for devices found or lost afterwards.
            foreach (var device in discovery.GetPreviousFoundDevices())
            {
                ProcessDiscoveredDevice(device);
            }

            discovery.NewDeviceDiscovered += ProcessDiscoveredDevice;
            discovery.DeviceLost += ProcessLostDevice;
        }

        private void ProcessDiscoveredDevice(DeviceAbstraction device)
        {
            var manufacturer = device.DeviceManufacturer;
            var modelName = device.DeviceModelName;

            // Both manufacturer and model must match, ignoring case; a null value gives a null
            // comparison result, which is not true, so the device is ignored.
            if (manufacturer?.Equals("sartorius", StringComparison.OrdinalIgnoreCase) != true
                || modelName?.Equals("RENNEDOR.Vision", StringComparison.OrdinalIgnoreCase) != true)
            {
                return;
            }

            var instruments = _storeManager.GetStore().InstrumentStore.GetRennedorVisionInstruments();

            // A device whose host equals the TcpAddress of any stored connection is left to that
            // connection, which avoids listing the same scale twice.
            if (instruments.Any(x => x.TcpAddress == device.UrlBase.DnsSafeHost))
            {
                return;
            }

            // A stored name is reused by serial number. Otherwise a default name such as
            // "RENNEDOR.Vision-<serial>" is created and persisted, so later discoveries find it here.
            var connectionName = instruments.FirstOrDefault(x => x.SerialNumber == device.DeviceSerialNumber)?.Name;

            if (connectionName is null)
            {
                connectionName = $"RENNEDOR.Vision-{device.DeviceSerialNumber}";

                _storeManager.Dispatch(new AddDiscoveredRennedorConnectionAction(connectionName, device.DeviceSerialNumber));
            }

            // An instrument already listed with this SerialNumber decides the outcome: a
            // discovered one is deregistered and rebuilt with the device's current host, any other
            // kind stops the processing.
            var rennedorInstrument = Instruments.FirstOrDefault(x => x.SerialNumber == device.DeviceSerialNumber) as RENNEDORVisionInstrument;

            if (rennedorInstrument != null)
            {
                if (!rennedorInstrument.IsDiscovered)
                {
                    return;
                }

                DeregisterConnection(rennedorInstrument);
            }

            // Discovered instruments receive the device serial number as their first constructor
            // argument, whereas stored and manual ones receive a connection Id. IsDiscovered lets
            // later discovery and loss events replace or remove them.
            var visionInstrument = new RENNEDORVisionInstrument(device.DeviceSerialNumber, connectionName, device.UrlBase.DnsSafeHost, _logger) { IsDiscovered = true };

            RegisterConnection(visionInstrument);

            // RegisterConnection has already raised ConnectionChanged, so subscribers receive two
            // notifications for each newly discovered device.
            ConnectionChanged?.Invoke(this, new InstrumentEventArgs { Instrument = visionInstrument, InstrumentDriver = this });
        }

        private void ProcessLostDevice(DeviceAbstraction device)
        {
            var manufacturer = device.DeviceManufacturer;
            var modelName = device.DeviceModelName;

            if (manufacturer?.Equals("sartorius", StringComparison.OrdinalIgnoreCase) != true
                || modelName?.Equals("RENNEDOR.Vision", StringComparison.OrdinalIgnoreCase) != true)
            {
                return;
            }

            var rennedorInstrument = Instruments.FirstOrDefault(x => x.SerialNumber == device.DeviceSerialNumber) as RENNEDORVisionInstrument;

            // Only discovered instruments are removed when the device is lost; stored and manual
            // connections stay in the list.
            if (rennedorInstrument is null || !rennedorInstrument.IsDiscovered)
            {
                return;
            }

            DeregisterConnection(rennedorInstrument);

            ConnectionChanged?.Invoke(this, new InstrumentEventArgs { Instrument = rennedorInstrument, InstrumentDriver = this });
        }

        /// <summary>
        /// Handlers are attached before the status request, so any OnConnected or OnDisconnected
        /// raised after that request reaches this driver.
        /// </summary>
        private void RegisterConnection(RENNEDORVisionInstrument visionInstrument)
        {
            visionInstrument.OnConnected += Instrument_OnConnected;
            visionInstrument.OnDisconnected += Instrument_OnDisconnected;

            visionInstrument.GetScaleStatus();
            Instruments.Add(visionInstrument);

            ConnectionChanged?.Invoke(this, new InstrumentEventArgs { Instrument = visionInstrument, InstrumentDriver = this });
        }

        /// <summary>
        /// The instrument is not disposed here, and the notification carries a null Instrument, so
        /// subscribers are told only that the list changed.
        /// </summary>
        private void DeregisterConnection(RENNEDORVisionInstrument visionInstrument)
        {
            visionInstrument.OnConnected -= Instrument_OnConnected;
            visionInstrument.OnDisconnected -= Instrument_OnDisconnected;

            Instruments.Remove(visionInstrument);

            ConnectionChanged?.Invoke(this, new InstrumentEventArgs { Instrument = null, InstrumentDriver = this });
        }

        /// <summary>
        /// The instrument that disconnected is disposed but stays in Instruments; GetInstruments
        /// and the manual methods can still find it by its Id.
        /// </summary>
        private void Instrument_OnDisconnected(object sender, EventArgs e)
        {
            _logger.LogInfo("Start");

            (sender as RENNEDORVisionInstrument)?.Dispose();
            // Cleared only when the instrument that raised the event is the active one.
            if (ActiveInstrument == sender)
                ActiveInstrument = null;

            ConnectionChanged?.Invoke(this, new InstrumentEventArgs { Instrument = null, InstrumentDriver = this });

            _logger.LogInfo("Finish");
        }

        /// <summary>
        /// Whichever instrument connects last becomes the active one, replacing any earlier choice.
        /// </summary>
        private void Instrument_OnConnected(object sender, EventArgs e)
        {
            _logger.LogInfo("Start");

            var rennedorInstrument = sender as RENNEDORVisionInstrument;
            ActiveInstrument = rennedorInstrument;

            // A name held by InstrumentNameHelper for this serial number is applied to the stored
            // connection through its Id and then cleared, so it is applied only once.
            string unassignedInstrumentName = InstrumentNameHelper.GetInstrumentName(rennedorInstrument.SerialNumber, InstrumentType.RENNEDORVisionScale);
            if (!string.IsNullOrWhiteSpace(unassignedInstrumentName))
            {
                _storeManager.Dispatch(new RenameRennedorConnectionAction(rennedorInstrument.Id, unassignedInstrumentName));
                InstrumentNameHelper.ClearInstrumentName(rennedorInstrument.SerialNumber, InstrumentType.RENNEDORVisionScale);
            }

            ConnectionChanged?.Invoke(this, new InstrumentEventArgs { Instrument = ActiveInstrument, InstrumentDriver = this });

            _logger.LogInfo("Finish");
        }

        /// <summary>
        /// All three worklist operations throw NotSupportedException for this instrument type.
        /// </summary>
        public Worklist GetWorklist()
        {
            throw new NotSupportedException("RENNEDOR Vision Scales don't have work lists.");
        }

        public bool SetSynchronizeWorklistState(SyncState syncState)
        {
            throw new NotSupportedException("RENNEDOR Vision Scales don't have work lists.");
        }

        public bool SetWorklist(Worklist worklist, bool cleanBeforeTransfer = true)
        {
            throw new NotSupportedException("RENNEDOR Vision Scales don't have work lists.");
        }

        public string PortIdentifier { get; set; }

        void IInstrumentDriver.Usb_DeviceAdded(string identifier)
        {

        }

        void IInstrumentDriver.Usb_DeviceRemoved()
        {

        }

        /// <summary>
        /// Adds a new manual connection
        /// </summary>
        /// <param name="name">device name</param>
        /// <param name="ipAddress">IP Address</param>
        /// <returns></returns>
        public async Task AddManualDevice(string name, string ipAddress)
        {
            // The same GUID serves as the store connection id and, as a string, as the instrument
            // Id, which is how EditManualDevice and DeleteManualDevice find the instrument later.
            var connectionId = Guid.NewGuid();

            // The store update is awaited first, so the connection is persisted before the
            // instrument appears in Instruments.
            await _storeManager.DispatchAsync(new AddRennedorConnectionAction(connectionId, name, ipAddress));
            var visionInstrument = new RENNEDORVisionInstrument(connectionId.ToString(), name, ipAddress, _logger);

            RegisterConnection(visionInstrument);
        }

        /// <summary>
        /// Edits an existing manual connection
        /// </summary>
        /// <param name="connectionId">The connection ID</param>
        /// <param name="name">The device name</param>
        /// <param name="ipAddress">IP Address</param>
        public async Task EditManualDevice(Guid connectionId, string name, string ipAddress)
        {
            await _storeManager.DispatchAsync(new EditRennedorConnectionAction(connectionId, name, ipAddress));

            // The Id is compared with connectionId.ToString() ignoring case. When no instrument
            // matches, nothing is removed, yet a new instrument is still registered below, so an
            // edit always ends with exactly one fresh instance.
            if (Instruments.FirstOrDefault(x => string.Equals(x.Id, connectionId.ToString(), StringComparison.OrdinalIgnoreCase)) is RENNEDORVisionInstrument visionInstrument)
            {
                DeregisterConnection(visionInstrument);
            }

            var rennedorInstrument = new RENNEDORVisionInstrument(connectionId.ToString(), name, ipAddress, _logger);
            RegisterConnection(rennedorInstrument);
        }

        /// <summary>
        /// Deletes an existing manual connection
        /// </summary>
        /// <param name="connectionId">The name of connection to remove</param>
        public async Task DeleteManualDevice(Guid connectionId)
        {
            // The store entry is deleted first; the in-memory instrument is removed only if one
            // with the same Id is listed.
            await _storeManager.DispatchAsync(new DeleteRennedorConnectionAction(connectionId));

            if (Instruments.FirstOrDefault(x => string.Equals(x.Id, connectionId.ToString(), StringComparison.OrdinalIgnoreCase)) is RENNEDORVisionInstrument instrument)
            {
                DeregisterConnection(instrument);
            }
        }

        /// <summary>
        /// Returns false for an unknown Id and throws for manual vision connections, which must use
        /// EditManualDevice instead. Otherwise the store is renamed first, then the in-memory Name
        /// is changed and ConnectionChanged is raised.
        /// </summary>
        public async Task<bool> RenameInstrument(string instrumentId, string newName)
        {
            var instrument = Instruments.FirstOrDefault(i => i.Id == instrumentId);
            if (instrument is null)
            {
                return false;
            }

            if (instrument is RENNEDORVisionInstrument visionInstrument && !visionInstrument.IsDiscovered)
            {
                throw new NotSupportedException("Use the RENNEDOR Vision edit method for manual configured devices");
            }

            await _storeManager.DispatchAsync(new RenameRennedorConnectionAction(instrumentId, newName));

            instrument.Name = newName;

            ConnectionChanged?.Invoke(this, new InstrumentEventArgs { Instrument = instrument, InstrumentDriver = this });

            return true;
        }

        public void SetActiveInstrument(string instrumentId)
        {
            _logger.LogInfo("Start");

            // The Id is compared with ordinal equality; an Id that matches nothing sets
            // ActiveInstrument to null.
            ActiveInstrument = Instruments.FirstOrDefault(x => x.Id == instrumentId);

            _logger.LogInfo("Finish");
        }

        public int GetInstruments()
        {
            // A null or disconnected active instrument is replaced by the first connected
            // instrument in list order. A connected active instrument is left unchanged.
            if (ActiveInstrument == null ||
                !ActiveInstrument.IsConnected)
            {
                ActiveInstrument = Instruments.FirstOrDefault(i => i.IsConnected);
            }
            
            // Example: with instruments A (disconnected), B and C (both connected) and no active
            // instrument, B becomes active and the method returns 2.
            return Instruments.Count(i => i.IsConnected);
        }

        #region Part of deactivation procedure for IDisposable / Finalize pattern. See https://docs.microsoft.com/en-us/dotnet/standard/design-guidelines/dispose-pattern

        /// <summary>
        /// Set once cleanup has run, so further Dispose calls do nothing.
        /// </summary>
        private bool disposedValue; // To detect redundant calls

        /// <summary>
        /// Discovery handlers are removed only on the explicit Dispose path; the finalizer path
        /// only sets the flag. Registered instruments are not disposed here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing) // Dispose all managed state (managed objects).
                {
                    // The discovery service is resolved again from the container, and the handlers
                    // are removed from the instance it returns.
                    var discovery = SimpleIoc.Default.GetInstance<IDiscoveryService>();
                    discovery.NewDeviceDiscovered -= ProcessDiscoveredDevice;
                    discovery.DeviceLost -= ProcessLostDevice;
                }

                disposedValue = true;
            }
        }
        #endregion
        #region IDisposable Support

        /// <summary>
        /// Runs only when Dispose was never called, and then only marks the driver as disposed.
        /// </summary>
        ~RENNEDORVisionDriver()
        {
            Dispose(false);
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            // After an explicit Dispose the finalizer has nothing left to do, so it is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
