/*
 * Wraps the AutomatchicVision device library as an IInstrumentDriver that turns connect and
 * disconnect callbacks into IInstrument entries and keeps one of them active. The constructor
 * picks USB-only or network broadcast mode and subscribes to the library's ConnectionChanged,
 * Synchronize and DriverDisposing events. Connection handlers keep Instruments and _amvConnections
 * in step by Id, and SetActiveInstrument reconnects the library to the chosen connection. Worklist
 * transfer, WiFi setup and switch-off time calls then act on whichever connection the library was
 * last connected to. Shared state changes under one static lock, and Dispose unsubscribes before
 * clearing everything.
 */
using AN.IM.Shared.Logger;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.EventArgs;
using AN.InstrumentManager.Common.Exceptions;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Extensions;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.InstrumentEngine.Instruments;
using ColorResearch.Drivers.AutomatchicVision;
using ColorResearch.Drivers.AutomatchicVision.Enums;
using ColorResearch.Drivers.AutomatchicVision.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using InstrumentEventArgs = AN.InstrumentManager.Common.EventArgs.InstrumentEventArgs;
using ConnectionChangedEventArgs = ColorResearch.Drivers.AutomatchicVision.ConnectionChangedEventArgs;
using ConnectionType = ColorResearch.Drivers.AutomatchicVision.ConnectionType;

namespace AN.InstrumentManager.UI.InstrumentEngine.Drivers
{
    public class AutomatchicVisionDriver : IInstrumentDriver, IDisposable
    {
        #region private fields / initializer

        /// <summary>
        /// Used as a prefix in the constructor's fallback error message.
        /// </summary>
        public static string Driver = "AutomatchicVision driver";
        /// <summary>
        /// Holds the library connection objects, matched to entries in Instruments by the same Id;
        /// SetActiveInstrument can only reconnect to an Id found here.
        /// </summary>
        private readonly IList<AutomatchicVisionConnection> _amvConnections = new List<AutomatchicVisionConnection>();
        private readonly AutomatchicVision _amvDriverInternal;
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private readonly ILogger _logger;
        private IInstrument _activeInstrument;
        /// <summary>
        /// Static, so every driver instance shares this one lock; it guards the active instrument,
        /// the two lists and library calls.
        /// </summary>
        private static volatile object _lockObject = new object();

        /// <summary>
        /// The Instruments list is created before anything can fail, so it stays usable even when
        /// library setup throws.
        /// </summary>
        public AutomatchicVisionDriver(ILogger logger)
        {
            Instruments = new List<IInstrument>();

            _logger = logger;
            if (_amvDriverInternal != null)
            {
                _logger.LogInfo("Already initialized");
                return;
            }
            try
            {
                // A network adapter is required for broadcast mode; with none present the driver
                // falls back to USB-only even if the setting asks for network.
                var usbOnly = Properties.Settings.Default.AMV_OnlyUSBConnection;
                var networkAdapter = NetworkAdapterHelper.GetNetworkAdapters().FirstOrDefault();

                if (!usbOnly && networkAdapter == null)
                {
                    usbOnly = true;
                }

                if (usbOnly)
                {
                    _logger.LogInfo("AMV driver initialized in USB only mode");
                    _amvDriverInternal = new AutomatchicVision();
                }
                else
                {
                    IPAddress broadcastAddress = null;

                    var adapterId = Properties.Settings.Default.AMV_DefaultNetworkAdaptorId;


                    // The configured adapter id is used only when it differs from Guid.Empty and
                    // matches an adapter that is present; otherwise the first adapter found
                    // supplies the broadcast address.
                    if (!adapterId.Equals(Guid.Empty.ToString()) &&
                        NetworkAdapterHelper.GetNetworkAdapters().Any(a => a.Id.Equals(adapterId)))
                    {
                        broadcastAddress = NetworkAdapterHelper.GetBroadcastAddressByNetworkAdapterID(adapterId);
                    }

                    if (broadcastAddress == null)
                    {
                        broadcastAddress = NetworkAdapterHelper.GetBroadcastAddressByNetworkAdapterID(networkAdapter.Id);
                    }

                    _amvDriverInternal = new AutomatchicVision(ConnectionType.Broadcast, broadcastAddress.GetAddressBytes(), true, true);
                }

                // Handlers are attached only after the library object exists; if construction
                // throws, _amvDriverInternal stays null and SetActiveInstrument returns early.
                _amvDriverInternal.ConnectionChanged += DriverOnConnectionChanged;
                _amvDriverInternal.DriverDisposing += OnDriverDisposed;

                _amvDriverInternal.Synchronize += DriverOnSynchronize;
                _logger.LogInfo("Start");
            }
            catch (Exception ex)
            {
                // Library exceptions carry their own ErrorMessage; any other failure is logged
                // with a generic message and not rethrown.
                var message = ex is AutomatchicVisionDriverException
                     ? ((AutomatchicVisionDriverException)ex).ErrorMessage
                     : Driver + " initialization error";
                _logger.LogError(message, ex);
            }
        }


        /// <summary>
        /// Raised by the library when it disposes itself; the handler logs and then throws a driver
        /// exception with code -1 to whoever raised the event.
        /// </summary>
        private void OnDriverDisposed(object sender, EventArgs e)
        {
            var ex = new AutomatchicVisionDriverException(-1);
            _logger.LogError("Disposed", ex);
            throw ex;
        }


        #endregion


        #region IInstrumentDriver implementation

        public int GetInstruments()
        {
                return 0;
            
        }

        public event EventHandler<InstrumentEventArgs> ConnectionChanged;

        /// <summary>
        /// Handles both attach and detach, telling them apart by ccEventArgs.Connected.
        /// </summary>
        private void DriverOnConnectionChanged(object sender, ConnectionChangedEventArgs ccEventArgs)
        {
            _logger.LogInfo("Start");
            IInstrument connectedInstrument;
            // Captured before the lock so the previously active instrument can be restored after
            // the active slot is briefly cleared.
            var previousActiveInstrumentId = ActiveInstrument?.Id;

            if (ccEventArgs.Connected)
            {
                EnumSystemSubstate systemState;
                lock(_lockObject)
                {
                    if (ActiveInstrument != null)
                    {
                        SetActiveInstrument(null);
                    }
                    // The new instrument is created here but only added to Instruments in
                    // OnInstrumentConnected, so the SetActiveInstrument call below can only
                    // restore an instrument that was already listed.
                    connectedInstrument = new AutomatchicVisionInstrument(ccEventArgs.Connection, true, this);
                    // A missing state report is treated as idle, which takes the default branch.
                    systemState = ccEventArgs.SystemStateInfo?.SystemSubstate ?? EnumSystemSubstate.DEVICE_IDLE;
                    SetActiveInstrument(previousActiveInstrumentId);
                }
                _logger.LogInfo($"Connection state changed for device {ccEventArgs.Connection.SerialNumber} to {systemState}", ccEventArgs.Connection);

                switch (systemState)
                {
                    // A device reporting an error is not added: its connection is not recorded and
                    // no ConnectionChanged is raised for it.
                    case EnumSystemSubstate.DEVICE_ERROR:
                        _logger.LogWarning("Connected device is in error. Restart device.", ccEventArgs.Connection);
                        break;
                    case EnumSystemSubstate.DEVICE_UPDATING:
                        OnInstrumentConnected(ccEventArgs.Connection, connectedInstrument);
                        // An updating device is added first and then a Synchronize is raised for
                        // it at once, because DriverOnSynchronize looks the instrument up in
                        // Instruments.
                        DriverOnSynchronize(this, new SynchronizeEventArgs(ccEventArgs.Connection));
                        break;
                    default:
                        OnInstrumentConnected(ccEventArgs.Connection, connectedInstrument);
                        break;
                }
            }
            else
            {
                // A detach for an Id the driver never added is ignored after the lookup; the
                // connection list is left as it is.
                var detachedInstrument = Instruments.SingleOrDefault(i => i.Id == ccEventArgs.Connection.Id);
                var connectionToRemove = _amvConnections.SingleOrDefault(i => i.Id == ccEventArgs.Connection.Id);
                if (detachedInstrument == null)
                {
                    return;
                }

                Instruments.Remove(detachedInstrument);

                if (_activeInstrument != null)
                {
                    if (detachedInstrument.Id == _activeInstrument.Id)
                    {
                        // When the detached instrument was active and the same device is still
                        // attached through another link, that remaining entry becomes active. For
                        // example, with serial S listed over USB and over network, losing the USB
                        // entry makes the network entry active.
                        if (Instruments.Any(i => i.SerialNumber == detachedInstrument.SerialNumber))
                        {
                            _activeInstrument = Instruments.Single(i => i.SerialNumber == detachedInstrument.SerialNumber);
                        }
                        if (_activeInstrument != null)
                        {
                            _activeInstrument.IsActive = true;
                        }
                    }
                }

                // One remaining instrument is made active through SetActiveInstrument, which also
                // reconnects the library to it; with none left the active slot is cleared.
                if (Instruments.Count == 1)
                {
                    SetActiveInstrument(Instruments[0].Id);
                }
                if (Instruments.Count == 0)
                {
                    SetActiveInstrument(null);
                }

                if (connectionToRemove != null)
                {
                    _amvConnections.Remove(connectionToRemove);
                }


                // The detached object is flagged and released by serial number before listeners
                // are told, so handlers see it already disconnected.
                detachedInstrument.IsActive = false;
                detachedInstrument.IsConnected = false;
                InstrumentHelper.ReleaseInstrument("", detachedInstrument.SerialNumber);
                ConnectionChanged?.Invoke(this, new InstrumentEventArgs { Instrument = detachedInstrument, InstrumentDriver = this });
            }


            _logger.LogInfo("Finish");
        }

        public event EventHandler<InstrumentEventArgs> Synchronize;

        private void DriverOnSynchronize(object sender, SynchronizeEventArgs synchronizeEventArgs)
        {
            _logger.LogInfo("Start");

            // A missing connection gives an empty Id, which matches no instrument.
            var instrumentId = synchronizeEventArgs.Connection != null ? synchronizeEventArgs.Connection.Id : string.Empty;
            var instrument = Instruments.FirstOrDefault(i => i.Id == instrumentId);

            _logger.LogInfo($"Synchronize event raised for {InstrumentTypeHelper.GetNameString(InstrumentType)}: {instrument.Id}");
            Synchronize?.Invoke(this, new InstrumentEventArgs { Instrument = instrument, InstrumentDriver = this });

            _logger.LogInfo("Finish");
        }

        /// <summary>
        /// Records the connection and instrument as a pair, picks which entry becomes active, sets
        /// the WiFi flag and then notifies listeners.
        /// </summary>
        private void OnInstrumentConnected(AutomatchicVisionConnection connection, IInstrument instrument)
        {
            _logger.LogInfo("Start");

            _amvConnections.Add(connection);
            Instruments.Add(instrument);

            var useInstrumentId = instrument.Id;
            // When exactly two entries share this serial number, the device is attached by both
            // USB and network, and the one whose Id starts with "USB" is made active whichever
            // link arrived last; Single requires exactly one such entry.
            if (Instruments.Count > 1 && Instruments.Count(i => i.SerialNumber == instrument.SerialNumber) == 2)
            {
                // Instrument has USB and Network connected
                useInstrumentId = Instruments.Single(i => i.SerialNumber == instrument.SerialNumber && i.Id.StartsWith("USB")).Id;
            }

            SetActiveInstrument(useInstrumentId);

            // Only a USB link needs to query WiFi configuration, and not while the device is
            // updating; an instrument reached over the network is marked as configured.
            if (connection.ConnectionType == ConnectionType.USB)
            {
                if (_amvDriverInternal.GetSystemState(connection).SystemSubstate != EnumSystemSubstate.DEVICE_UPDATING)
                {
                    instrument.IsWiFiConfigured = _amvDriverInternal.WifiGetIsConfigured();
                }
            }
            else
            {
                instrument.IsWiFiConfigured = true;
            }

            ConnectionChanged?.Invoke(this, new InstrumentEventArgs { Instrument = instrument, InstrumentDriver = this });
            _logger.LogInfo("Finish");
        }

        /// <summary>
        /// Reads the worklist from the currently connected device under the shared lock and
        /// converts it to the internal Worklist type; ActiveInstrument is read for the log line.
        /// </summary>
        public Worklist GetWorklist()
        {
            _logger.LogInfo("Start");
            lock (_lockObject)
            {
               _logger.LogInfo($"{InstrumentTypeHelper.GetNameString(InstrumentType)}: {ActiveInstrument.SerialNumber}");

                var worklist = _amvDriverInternal.TransferWorklistFromDevice(false).ToInternal();
                _logger.LogInfo("Finish");
                return worklist;
            }
        }

        /// <summary>
        /// Looks the instrument up by Id but saves the name by serial number and instrument type,
        /// then raises ConnectionChanged so listeners pick up the new name; the returned tasks are
        /// already completed.
        /// </summary>
        public Task<bool> RenameInstrument(string instrumentId, string newName)
        {
            var instrument = this.Instruments.FirstOrDefault(i => i.Id == instrumentId);

            if (instrument == null)
            {
                return Task.FromResult(false);
            }

            if (InstrumentNameHelper.SaveInstrumentName(instrument.SerialNumber, instrument.InstrumentType, newName))
            {
                ConnectionChanged?.Invoke(this, new InstrumentEventArgs { Instrument = instrument, InstrumentDriver = this });

                return Task.FromResult(true);
            }

            return Task.FromResult(false);
        }

        /// <summary>
        /// Runs the worklist through ASCII conversion, fills in defaults, converts it to the device
        /// format and transfers it; cleanBeforeTransfer is passed straight to the library.
        /// </summary>
        public bool SetWorklist(Worklist worklist, bool cleanBeforeTransfer = true)
        {
            _logger.LogInfo("Start");
            lock (_lockObject)
            {
                try
                {
                    // This throw is caught by the handler below, so callers receive
                    // NoActiveInstrumentException either here or when the library reports a lost
                    // connection during transfer.
                    if (ActiveInstrument == null)
                    {
                        var ex = new AutomatchicVisionConnectionLostException("No active instrument anymore");
                        _logger.LogError(ex.Message, ex);
                        throw ex;
                    }

                    _logger.LogInfo($"{InstrumentTypeHelper.GetNameString(InstrumentType)}: {ActiveInstrument.SerialNumber}");


                    var completedWorklist = worklist
                      .ConvertToASCII()
                      .CompleteWorklistWithDefault();

                    var amvWorklist = completedWorklist.ToAutomatchicVisionWorkList();

                    var result = _amvDriverInternal.TransferWorklistToDevice(amvWorklist, cleanBeforeTransfer);
                    _logger.LogInfo("Finish");
                    return result;
                }
                catch (AutomatchicVisionConnectionLostException)
                {
                    var exNoInstrument = new NoActiveInstrumentException(TranslationHelper.NoInstrumentConnected);
                    _logger.LogError(exNoInstrument.Message, exNoInstrument);
                    throw exNoInstrument;
                }
            }
        }

        /// <summary>
        /// Clears the active instrument on null or empty input; otherwise connects the library to
        /// the matching connection, pushes the current time, and marks the listed instrument with
        /// that Id active.
        /// </summary>
        public void SetActiveInstrument(string instrumentId)
        {
            _logger.LogInfo("Finish");
            if (_amvDriverInternal == null)
            {
                return;
            }
            lock(_lockObject)
            {
                if (string.IsNullOrEmpty(instrumentId))
                {
                    _activeInstrument = null;
                    return;
                }
                if (_amvConnections.Any(c => c.Id == instrumentId))
                {
                    _amvDriverInternal.Connect(_amvConnections.Single(c => c.Id == instrumentId));

                    try
                    {
                        // The UTC time is formatted and parsed back, which drops the sub-second
                        // part; any failure while setting the clock is ignored so activation still
                        // completes.
                        _amvDriverInternal.SetDateTime(DateTime.Parse(DateTime.UtcNow.ToString()));
                    }
                    catch (Exception)
                    {

                    }
                }

                // An Id that is not in Instruments leaves no active instrument, even if a
                // connection with that Id was just connected.
                _activeInstrument = Instruments.SingleOrDefault(i => i.Id == instrumentId);

                if (_activeInstrument != null)
                {
                    _activeInstrument.IsActive = true;
                }

            }
            _logger.LogInfo("Finish");
        }

        /// <summary>
        /// Returns false without calling the device when nothing is active.
        /// </summary>
        public bool SetSynchronizeWorklistState(SyncState syncState)
        {
            _logger.LogInfo("Start");
            
            if (ActiveInstrument == null)
            {
                return false;
            }

            EnumWorklistTransferState state;
            // Started enables transfer, Completed enables it for one cycle, and Faulted or any
            // other value disables it.
            switch (syncState)
            {
                case SyncState.Started:
                    state = EnumWorklistTransferState.ENABLED;
                    break;

                case SyncState.Faulted:
                    state = EnumWorklistTransferState.DISABLED;
                    break;

                case SyncState.Completed:
                    state = EnumWorklistTransferState.ENABLED_FOR_ONE_CYCLE;
                    break;

                default:
                    state = EnumWorklistTransferState.DISABLED;
                    break;
            }

            var result = _amvDriverInternal.SetWorklistTransferState(state);
            _logger.LogInfo("Finish");
            return result;
        }

        /// <summary>
        /// Success means the library answered "OK"; a thrown exception or a non-empty Reason is
        /// logged against the active instrument and rethrown, so false is returned only when the
        /// result is not "OK" and no reason is given.
        /// </summary>
        public bool SetupWifi(EnumCountries country, bool force)
        {
            _logger.LogInfo("Start");

            Exception ex = null;
            bool success;
            // Initialised before the try so the Reason check after the catch always has an object
            // to read.
            WiFiEnabledInfo info = new WiFiEnabledInfo();

            try
            {
                lock(_lockObject)
                {
                    info = _amvDriverInternal.WiFiEnable(country, force);

                    success = info.Result == "OK";
                }
            }
            catch (Exception e)
            {
                ex = e;
                success = false;
            }

            if (ex != null || !string.IsNullOrEmpty(info.Reason))
            {
                _logger.LogError($"Failed to enable Wifi for country {Enum.GetName(typeof(EnumCountries), country)} on Instrument ({ActiveInstrument.SerialNumber} {ActiveInstrument.Id})", ex ?? new Exception( info.Reason ));
                throw ex ?? new Exception(info.Reason);
            }

            _logger.LogInfo("Finish");
            return success;
        }

        /// <summary>
        /// Passes straight to the library for whichever connection it is currently connected to.
        /// </summary>
        public bool SetSwitchOffTime(int timeInSeconds)
        {
            return _amvDriverInternal.SetSwitchOffTime(timeInSeconds);
        }

        public int GetSwitchOffTime()
        {
            return _amvDriverInternal.GetSwitchOffTime();
        }

        #endregion

        #region IInstrumentDriver properties

        public ConnectionStateError ConnectionStateError { get; set; }

        /// <summary>
        /// Read-only to callers; it changes only through SetActiveInstrument and the detach path in
        /// DriverOnConnectionChanged.
        /// </summary>
        public IInstrument ActiveInstrument
        {
            get
            {
                return _activeInstrument;
            }
        }

        public IList<IInstrument> Instruments { get; set; }

        public InstrumentType InstrumentType
        {
            get
            {
                return InstrumentType.AutomatchicVision;
            }
        }

        public string DisplayName
        {
            get
            {
                return "AutomatchicVision";
            }
        }

        public string ImageName
        {
            get
            {
                return "AutomatchicVision";
            }
        }

        public string PortIdentifier { get; set; }

        #endregion

        #region USB functions

        public void Usb_DeviceAdded(string identifier = null)
        {
        }

        public void Usb_DeviceRemoved()
        {
        }

        #endregion

        #region dispose

        /// <summary>
        /// Handlers are detached first, so OnDriverDisposed is no longer attached when the library
        /// object is disposed below.
        /// </summary>
        public void Dispose()
        {
            if (_amvDriverInternal != null)
            {
                _amvDriverInternal.ConnectionChanged -= DriverOnConnectionChanged;
                _amvDriverInternal.Synchronize -= DriverOnSynchronize;
                _amvDriverInternal.DriverDisposing -= OnDriverDisposed;
            }

            // State is cleared and the library object disposed under the shared lock, so this
            // cannot overlap a connection change or a transfer that holds the lock.
            lock(_lockObject)
            {
                _activeInstrument = null;
                _amvConnections.Clear();

                Instruments.Clear();

                // Clearing the events drops every outside subscriber, so nothing is notified after
                // disposal.
                Synchronize = null;

                ConnectionChanged = null;

                _amvDriverInternal?.Dispose();
            }

        }

        #endregion

    }
}
