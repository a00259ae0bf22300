/*
 * Wraps the AutomatchicVision device library as an instrument driver: it builds the library driver
 * in USB-only or network-broadcast mode, turns the library's connect, disconnect and synchronize
 * callbacks into its own ConnectionChanged and Synchronize events, and passes worklist transfer,
 * WiFi setup and switch-off time calls through to the library. Connected devices are tracked in
 * two lists, Instruments and _amvConnections, which are matched by Id. At most one instrument is
 * active at a time, and SetActiveInstrument calls the library's Connect for it before later calls
 * are made. A static lock guards active-instrument changes, WiFi setup and worklist transfers. If
 * construction fails, the library driver stays null, and GetInstruments and SetActiveInstrument
 * then return without doing anything.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.Common.DataEntities;
using System.Collections.Generic;
using System.Linq;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Exceptions;
using AN.InstrumentManager.UI.Extensions;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.Telemetry;
using ColorResearch.Drivers.AutomatchicVision;
using ColorResearch.Drivers.AutomatchicVision.Enums;
using ColorResearch.Drivers.AutomatchicVision.Exceptions;
using System;
using System.Net;
using System.Threading;
using InstrumentEventArgs = AN.InstrumentManager.Common.EventArgs.InstrumentEventArgs;

namespace AN.InstrumentManager.UI.Drivers
{
    /// <inheritdoc />
    /// <summary>
    /// Instrument driver for rennedor.vision
    /// </summary>
    
    public class AutomatchicVisionDriver : IInstrumentDriver, IDisposable
    {
        /// <summary>
        /// Static and mutable; it is only used here as the driver name in log messages.
        /// </summary>
        public static string Driver = "AutomatchicVision driver";

        /// <summary>
        /// Shared by every instance of this driver. C# locks are re-entrant, so
        /// DriverOnConnectionChanged can call SetActiveInstrument, which takes this lock again,
        /// while it already holds it on the same thread.
        /// </summary>
        private static volatile object _lockObject = new object();

        /// <summary>
        /// Assigned only inside the constructor's try block. It stays null when initialization
        /// throws, and several methods check for that null.
        /// </summary>
        private readonly AutomatchicVision _amvDriverInternal;

        /// <summary>
        /// Set only through SetActiveInstrument, the disconnect branch of DriverOnConnectionChanged
        /// and Dispose. It is exposed read-only as ActiveInstrument.
        /// </summary>
        private IInstrument _activeInstrument;

        private const int TimeToWaitForInstrumentStateToChange = 10000;

        /// <summary>
        /// Library connections for the entries in Instruments. OnInstrumentConnected adds to both
        /// lists, the disconnect path removes from both, and SetActiveInstrument looks a connection
        /// up here by instrument Id.
        /// </summary>
        private readonly IList<AutomatchicVisionConnection> _amvConnections =
            new List<AutomatchicVisionConnection>();

        /// <summary>
        /// Occurs when connection-state of instrument is changed
        /// </summary>
        public event System.EventHandler<InstrumentEventArgs> ConnectionChanged;

        /// <summary>
        /// Occurs when synchronisation for an instrument is requested, for example on
        /// one of following events <see cref="EnumSystemSubstate.InitBusy"/> &lt;=> <see cref="EnumSystemSubstate.Ready"/>
        /// </summary>
       

        public event System.EventHandler<InstrumentEventArgs> Synchronize;

        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        public AutomatchicVisionDriver()
        {
            // Created before the library driver so that Instruments is never null, even when
            // initialization fails below. Dispose and the event handlers rely on this.
            Instruments = new List<IInstrument>();

            if (_amvDriverInternal != null)
            {
                LogHelper.LogWarning("[automatchicVisionDriver] <constructor>", "{0} already initialized", Driver);
                return;
            }

            try
            {
                // IF Set To USB Only - Do Not Try To Find any Network Card Just Use Usb Only
                var usbOnly = Properties.Settings.Default.AMV_OnlyUSBConnection;

                // Try Get Network Adapters
                var networkAdapterInfo = NetworkAdapterHelper.GetNetworkAdapters().FirstOrDefault();

                // IF Adaptor Not Found - Set USB Only By Default
                if (!usbOnly && networkAdapterInfo == null)
                {
                    // The USB-only fallback means the network branch below can assume that
                    // networkAdapterInfo is not null.
                    usbOnly = true;
                }

                // If USB Only Let's Do It
                if (usbOnly)
                {
                    TelemetryHelper.TrackEvent(
                          "AMV_INIT_USB",
                          new System.Collections.Generic.Dictionary<string, string>
                          {
                              {"message", "AMV Driver is initialized in USB Only Mode"},
                              {"onlyUsbSetting", Properties.Settings.Default.AMV_OnlyUSBConnection.ToString()}
                          },
                          null
                      );
                    // The parameterless library constructor is used for USB-only mode. No
                    // broadcast address is needed.
                    _amvDriverInternal = new AutomatchicVision();
                }
                else // USE CHOOSEN ADAPTER FOR BROADCASTING
                {
                    IPAddress broadcastAddress = null;

                    // GET ADAPTOR ID
                    string adapterId = Properties.Settings.Default.AMV_DefaultNetworkAdaptorId;

                    // A stored id equal to the empty Guid string is treated as unset. Otherwise
                    // the configured adapter is used only if it still exists on this machine.
                    if (!adapterId.Equals(Guid.Empty.ToString()))
                    {
                        // CHECK IF ADAPTOR EXISTS ON THE SYSTEM
                        var adapters = NetworkAdapterHelper.GetNetworkAdapters().Where(a => a.Id.Equals(adapterId));

                        if (adapters.Any())
                        {
                            broadcastAddress = NetworkAdapterHelper.GetBroadcastAddressByNetworkAdapterID(adapterId);
                        }
                    }

                    // Covers an unset id, a stored adapter that has been removed, and an adapter
                    // that gave no broadcast address. In each case the first adapter found earlier
                    // is used.
                    if (broadcastAddress == null)
                    {
                        // GET ADAPTOR FROM FIRST ADAPTOR IF SET ONE IS NOT FOUND
                        broadcastAddress = NetworkAdapterHelper.GetBroadcastAddressByNetworkAdapterID(networkAdapterInfo.Id);
                    }

                    // The broadcast address is passed as raw bytes. The library driver is created
                    // in Wifi mode only on this branch.
                    _amvDriverInternal = new AutomatchicVision(ConnectionType.Wifi, broadcastAddress.GetAddressBytes(), true, true);
                }

                // On driver, attach our callbacks
                _amvDriverInternal.ConnectionChanged += DriverOnConnectionChanged;
                // The handler for this event logs a fatal error and throws. Dispose unsubscribes
                // it before disposing the library driver.
                _amvDriverInternal.DriverDisposing += OnDriverDisposed;
                _amvDriverInternal.Synchronize += DriverOnSynchronize;

                LogHelper.LogInfo("[automatchicVisionDriver] <constructor>", "{0} initialized", Driver);
            }
            catch (Exception exception)
            {
                // Library driver exceptions carry their own ErrorMessage, which is logged. Any
                // other exception gets a generic message. Nothing is rethrown, so the object is
                // still built, with a null library driver.
                var driverException = exception as AutomatchicVisionDriverException;

                var errorToLog = driverException != null
                               ? driverException.ErrorMessage
                               : Driver + " initialization error";

                LogHelper.LogError("[automatchicVisionDriver] <constructor>", exception, errorToLog);
            }
        }

        /// <summary>
        /// Logs a fatal error and then throws an AutomatchicVisionDriverException with code -1 back
        /// into whoever raised DriverDisposing.
        /// </summary>
        private static void OnDriverDisposed(object sender, EventArgs e)
        {
            var exception = new AutomatchicVisionDriverException(-1);
            LogHelper.LogFatal("[automatchicVisionDriver] <OnDriverDisposed>", exception, "driver got disposed");

            throw exception;
        }

        /// <summary>
        /// Tries to connect with all found instruments
        /// </summary>
        /// <returns>Number of instruments found, 0 if an error occurred</returns>
        public int GetInstruments()
        {
            LogHelper.LogInfo("[automatchicVisionDriver] <GetInstruments>", "start");

            // Initialization failed, so no devices can be found.
            if (_amvDriverInternal == null)
            {
                return 0;
            }

            try
            {
                // Each device the library returns is sent through the same path as a live connect
                // event. This means discovery and hot-plugging register instruments in the same
                // way.
                var amvInstruments = _amvDriverInternal.GetInstruments(true).ToList();

                foreach (var instrument in amvInstruments)
                {
                    // No system state info is passed, so the handler reads the state as None and
                    // takes its default branch, which calls OnInstrumentConnected.
                    DriverOnConnectionChanged(this, new ConnectionChangedEventArgs(instrument, true, null));
                }

                LogHelper.LogInfo("[automatchicVisionDriver] <GetInstruments>", "finish");

                // Counts the devices the library returned, not how many ended up in Instruments.
                // Only AutomatchicVisionDriverException is caught and mapped to 0; other
                // exceptions propagate to the caller.
                return amvInstruments.Count;
            }
            catch (AutomatchicVisionDriverException exception)
            {
                LogHelper.LogError("[automatchicVisionDriver] <GetInstruments>", exception, "Couldn't connect to AMV because of exception");
                return 0;
            }
        }

        private void DriverOnConnectionChanged(object sender, ConnectionChangedEventArgs ccEventArgs)
        {
            LogHelper.LogInfo("[automatchicVisionDriver] <DriverOnConnectionChanged>", "start");

            //if EQS is connected
            string instrumentId = ActiveInstrument?.Id;

            if (ccEventArgs.Connected)
            {
                EnumSystemSubstate currentSystemState;
                IInstrument instrument;

                lock (_lockObject)
                {
                    // We set NULL in case if there's somebody try to use our driver while we are busy with new device
                    if (ActiveInstrument != null)
                    {
                        // Clears the active instrument while the new device is being set up.
                        SetActiveInstrument(null);
                    }

                    instrument = new Instruments.AutomatchicVision(ccEventArgs.Connection, true);
                    // A missing SystemStateInfo becomes None, which takes the default branch of
                    // the switch below.
                    currentSystemState = ccEventArgs.SystemStateInfo?.SystemSubstate ?? EnumSystemSubstate.None;

                    // Re-selects the instrument that was active before. The new device is not yet
                    // in either list at this point. Example: A is active and B connects. A is
                    // cleared, B's object is built, and A is reconnected here.
                    // OnInstrumentConnected then switches the active instrument to B.
                    SetActiveInstrument(instrumentId);
                }

                LogHelper.LogInfo(
                    "[automatchicVisionDriver] <DriverOnConnectionChanged>", 
                    "instrument {0} on {1} is connected in {2} state",
                    ccEventArgs.Connection.SerialNumber,
                    ccEventArgs.Connection.ConnectionType,
                    currentSystemState);

                // An instrument in the Error state is only logged. It is never added to
                // Instruments, so it cannot be selected and is not announced.
                switch (currentSystemState)
                {
                    case EnumSystemSubstate.Error:
                        LogHelper.LogWarning(
                            "[automatchicVisionDriver] <DriverOnConnectionChanged>",
                            "instrument {0} is connected, but is in error state. Restart the device.",
                            ccEventArgs.Connection.SerialNumber);
                        break;
                    case EnumSystemSubstate.WorklistBusy:
                        // Registration happens first, so the Synchronize handler can find the
                        // instrument in Instruments by its Id.
                        OnInstrumentConnected(ccEventArgs.Connection, instrument);
                        // SINCE WORKLIST IS BUSY - WE WANT TO CALLBACK CLIENT BY SYNCHRONIZE EVENT
                        DriverOnSynchronize(this, new SynchronizeEventArgs(ccEventArgs.Connection));
                        break;
                    default:
                        OnInstrumentConnected(ccEventArgs.Connection, instrument);
                        break;
                }
            }
            else
            {
                //hide EQS
                var detachedInstrument =
                    Instruments.SingleOrDefault(
                        i => i.Id == ccEventArgs.Connection.Id);

                // Looked up before any removal. It may be null even when the instrument is found,
                // and it is only removed further down if it exists.
                var detachedConnection =
                    _amvConnections.SingleOrDefault(
                        i => i.Id == ccEventArgs.Connection.Id);

                // An unknown Id leaves every list unchanged and raises no event. The final
                // "finish" log is also skipped.
                if (detachedInstrument == null) return;

                Instruments.Remove(detachedInstrument);

                if (_activeInstrument != null)
                {
                    // When the active instrument was the one that went away, a remaining entry
                    // with the same serial number takes over, such as the USB entry for a device
                    // that lost its Wifi link. That entry is then marked active.
                    if (detachedInstrument.Id == _activeInstrument.Id)
                    {
                        // WE TRY TO FIND IF THERE IS THE SAME INSTRUMENT WITH OTHER CONNECTION TYPE
                        if (Instruments.Any(i => i.SerialNumber == detachedInstrument.SerialNumber))
                        {
                            _activeInstrument =
                                Instruments.Single(i => i.SerialNumber == detachedInstrument.SerialNumber);
                        }

                        if (_activeInstrument != null)
                        {
                            _activeInstrument.IsActive = true;
                        }
                    }
                }

                // When exactly one instrument is left, it is selected, which also reconnects the
                // library driver to it. When none are left, the active instrument is cleared.
                if (Instruments.Count == 1)
                {
                    SetActiveInstrument(Instruments[0].Id);
                }

                if (Instruments.Count == 0)
                {
                    SetActiveInstrument(null);
                }

                if (detachedConnection != null)
                {
                    _amvConnections.Remove(detachedConnection);
                }
                // These flags are cleared on the removed object itself, which is then passed to
                // subscribers through ConnectionChanged.
                detachedInstrument.IsActive = false;
                detachedInstrument.IsConnected = false;

                // The instrument is released by serial number only.
                InstrumentHelper.ReleaseInstrument("", detachedInstrument.SerialNumber);
                
                ConnectionChanged?.Invoke(
                    this, 
                    new InstrumentEventArgs{Instrument = detachedInstrument, InstrumentDriver = this});
            }

            LogHelper.LogInfo("[automatchicVisionDriver] <DriverOnConnectionChanged>", "finish");
        }

        private void DriverOnSynchronize(object sender, SynchronizeEventArgs synchronizeEventArgs)
        {
            LogHelper.LogInfo("[automatchicVisionDriver] <DriverOnSynchronize>", "start");

            // A null connection gives an empty Id. No instrument matches it, so subscribers
            // receive a null Instrument.
            var instrumentId = synchronizeEventArgs.Connection != null ? synchronizeEventArgs.Connection.Id : string.Empty;

            var instrument = Instruments.FirstOrDefault(i => i.Id == instrumentId);
            LogHelper.LogInstrument(InstrumentType.GetNameString(), instrumentId, "Synchronize event raised.");

            // Subscribers get this driver and the matching instrument, which may be null.
            Synchronize?.Invoke(this, new InstrumentEventArgs { Instrument = instrument, InstrumentDriver = this });
            LogHelper.LogInfo("[automatchicVisionDriver] <DriverOnSynchronize>", "finish");
        }

        private void OnInstrumentConnected(
            AutomatchicVisionConnection connection, 
            IInstrument instrument)
        {
            LogHelper.LogInfo("[automatchicVisionDriver] <OnInstrumentConnected>", "start");

            // Both lists are updated together here, and the disconnect path removes from both.
            _amvConnections.Add(connection);

            Instruments.Add(instrument);

            string selectedInstrumentId = instrument.Id;
            // A count of two for one serial number means the same device is reachable over two
            // transports. The entry whose Id starts with "USB" is then selected. Example: the Wifi
            // entry is already listed and the USB entry is added, so the USB Id becomes active.
            if (this.Instruments.Count > 1 &&
                this.Instruments.Count(i => i.SerialNumber == instrument.SerialNumber) == 2)
            {
                selectedInstrumentId = this.Instruments
                    .Single(i => i.SerialNumber == instrument.SerialNumber && i.Id.StartsWith("USB")).Id;
            }

            // This runs Connect on the library driver for the selected connection. The state and
            // WiFi queries below depend on that.
            SetActiveInstrument(selectedInstrumentId);

            if (connection.ConnectionType == ConnectionType.Usb)
            {
                // USB devices are asked about their WiFi configuration, but not while a worklist
                // is busy. In that case IsWiFiConfigured keeps the value the instrument object was
                // built with.
                var systemState = _amvDriverInternal.GetSystemState(connection);

                if (systemState.SystemSubstate != EnumSystemSubstate.WorklistBusy)
                {
                    instrument.IsWiFiConfigured = _amvDriverInternal.WifiGetIsConfigured();
                }
            }
            else
            {
                // A device reached over the network is treated as having WiFi configured.
                instrument.IsWiFiConfigured = true;
            }

            // The event is raised after the active instrument and WiFi flag are set, so
            // subscribers see the final state.
            ConnectionChanged?.Invoke(
                this,
                new InstrumentEventArgs { Instrument = instrument, InstrumentDriver = this });

            LogHelper.LogInfo("[automatchicVisionDriver] <OnInstrumentConnected>", "finish");
        }

        /// <summary>
        /// IInstrumentToolsExchange -> IHost
        /// Gets the worklist.
        /// </summary>
        /// <returns></returns>
        public Worklist GetWorklist()
        {
            LogHelper.LogInfo("[automatchicVisionDriver] <GetWorklist>", "start");

            lock (_lockObject)
            {
                // already in lock 
                LogHelper.LogInstrument(InstrumentType.GetNameString(), ActiveInstrument.SerialNumber, "Get worklist.");

                // The worklist is read from whichever device the library driver is currently
                // connected to. The library worklist is then converted to the internal Worklist
                // type.
                var amvWorklist = _amvDriverInternal.TransferWorklistFromDevice(false);

                var worklist = amvWorklist.ToInternal();

                LogHelper.LogInfo("[automatchicVisionDriver] <GetWorklist>", "finish");

                return worklist;
            }
        }
        /// <summary>
        /// Sets the worklist.
        /// </summary>
        /// <param name="worklist">The worklist.</param>
        /// <param name="cleanBeforeTransfer">if set to <c>true</c> [clean before transfer].</param>
        /// <returns></returns>
        /// <exception cref="NoActiveInstrumentException"></exception>
        public bool SetWorklist(
            Worklist worklist,
            bool cleanBeforeTransfer = true)
        {
            LogHelper.LogInfo("[automatchicVisionDriver] <SetWorklist>", "start");
            lock (_lockObject)
            {
                try
                {
                    // This exception is thrown inside the try block on purpose. The catch below
                    // turns it, and any connection-lost error from the transfer, into a
                    // NoActiveInstrumentException with a translated message.
                    if (ActiveInstrument == null)
                    {
                        var connectionLostException =
                            new AutomatchicVisionConnectionLostException("No active instrument anymore");

                        LogHelper.LogError("[automatchicVisionDriver] <SetWorklist>", connectionLostException,
                            connectionLostException.Message);

                        throw connectionLostException;
                    }

                    // already in lock 
                    LogHelper.LogInstrument(InstrumentType.GetNameString(), ActiveInstrument.SerialNumber, "Set worklist.");

                    // Missing values are filled with defaults before the worklist is converted to
                    // the library format.
                    var worklistWithDefaults = WorklistHelper.CompleteWorklistWithDefault(worklist);

                    var amvWorklist = worklistWithDefaults.ToAutomatchicVisionWorkList();

                    // The library's result is returned as this method's result.
                    var result = _amvDriverInternal.TransferWorklistToDevice(amvWorklist, cleanBeforeTransfer);

                    LogHelper.LogInfo("[automatchicVisionDriver] <SetWorklist>", "finish");

                    return result;
                }
                catch (AutomatchicVisionConnectionLostException)
                {
                    var noActiveInstrumentException = new NoActiveInstrumentException(TranslationHelper.NoInstrumentConnected);
                    LogHelper.LogError("[automatchicVisionDriver] <SetWorklist>", noActiveInstrumentException,
                        noActiveInstrumentException.Message);

                    throw noActiveInstrumentException;
                }
            }
        }

        /// <summary>
        /// Sets the active instrument.
        /// </summary>
        /// <param name="instrumentId">The instrument identifier.</param>
        public void SetActiveInstrument(string instrumentId)
        {
            LogHelper.LogInfo("[automatchicVisionDriver] <SetActiveInstrument>", "start");

            // Without a library driver, nothing changes, including _activeInstrument.
            if (_amvDriverInternal == null)
            {
                return;
            }

            lock (_lockObject)
            {
                // IF ID IS EMPTY/NULL JUST SET IT CLEAR AND RETURN
                if (string.IsNullOrEmpty(instrumentId))
                {
                    _activeInstrument = null;
                    return;
                }

                // connect to instrument and return connection
                if (_amvConnections.Any(c => c.Id == instrumentId))
                {
                    // Connect runs only when a library connection is known for this Id. The
                    // device's clock is then set to the current UTC time. A failure to set the
                    // time is ignored, so it does not stop the selection.
                    _amvDriverInternal.Connect(_amvConnections.Single(c => c.Id == instrumentId));

                    try
                    {
                        _amvDriverInternal.SetDateTime(DateTime.Parse(DateTime.UtcNow.ToString()));
                    }
                    catch (Exception)
                    {

                    }
                }

                // If the Id is not in Instruments, the active instrument becomes null. IsActive on
                // the previous instrument is not reset here.
                _activeInstrument = Instruments.SingleOrDefault(i => i.Id == instrumentId);

                if (_activeInstrument != null)
                {
                    _activeInstrument.IsActive = true;
                }

            }

            LogHelper.LogInfo("[automatchicVisionDriver] <SetActiveInstrument>", "finish");
        }

        /// <summary>
        /// Starts/stops worklist synchronization
        /// </summary>
        /// <param name="syncState"></param>
        /// <returns></returns>
        public bool SetSynchronizeWorklistState(SyncState syncState)
        {
            LogHelper.LogInfo("[automatchicVisionDriver] <SetSynchronizeWorklistState>", "start");

            if (ActiveInstrument == null)
            {
                return false;
            }

            // Maps StartSync to Start and Finish to Finish. Any other SyncState value maps to
            // Stop.
            var amvSyncState = syncState == SyncState.StartSync ? EnumWorklistTransferState.Start :
                               syncState == SyncState.Finish ? EnumWorklistTransferState.Finish : EnumWorklistTransferState.Stop;

            var result = _amvDriverInternal.SetWorklistTransferState(amvSyncState);
            LogHelper.LogInfo("[automatchicVisionDriver] <SetSynchronizeWorklistState>", "finish");

            return result;
        }

        /// <summary>
        /// Enables WiFi on EQS
        /// </summary>
        /// <param name="country">Country to be set on EQS</param>
        /// <param name="force">True when the country is forced</param>
        /// <returns></returns>
        public bool SetupWifi(EnumCountries country, bool force)
        {
            LogHelper.LogInfo("[automatchicVisionDriver] <SetupWifi>", "start");

            // Result of setting Wifi on EQS
            Exception exception = null;
            bool result;

            // Starts as an empty info object, so the Reason check below still works when
            // WiFiEnable throws.
            var wifiInfo = new WiFiEnabledInfo();
            try
            {
                lock (_lockObject)
                {
                    wifiInfo = _amvDriverInternal.WiFiEnable(country, force);
                    // Only an exact "OK" Result counts as success.
                    result = wifiInfo.Result == "OK";
                }
            }
            catch (Exception ex)
            {
                exception = ex;
                result = false;
            }

            // A non-empty Reason is treated as a failure even when Result is "OK". The caught
            // exception, or a new one built from Reason, is logged and thrown. This means false is
            // returned only when Result is not "OK" and Reason is empty.
            if (exception != null || !string.IsNullOrEmpty(wifiInfo.Reason))
            {
                LogHelper.LogError("[automatchicVisionDriver] <SetupWifi>", exception ?? new Exception(wifiInfo.Reason),
                    "failed to enable Wifi for country {0} on AutomatchicVision instrument ({1}, {2})",
                    Enum.GetName(typeof (EnumCountries), country), ActiveInstrument.SerialNumber, ActiveInstrument.Id);
                throw exception ?? new Exception(wifiInfo.Reason);
            }

            LogHelper.LogInfo("[automatchicVisionDriver] <SetupWifi>", "finish");
            return result;
        }

        /// <summary>
        /// These two calls go straight to the library driver. They take no lock and do not check
        /// that an instrument is active.
        /// </summary>
        public bool SetSwitchOffTime(int timeInSeconds)
        {
            return _amvDriverInternal.SetSwitchOffTime(timeInSeconds);
        }

        public int GetSwitchOffTime()
        {
            return _amvDriverInternal.GetSwitchOffTime();
        }

        #region IANDevice public members

        public ConnectionStateError ConnectionStateError { get; set; }

        #endregion


        #region IInstrumenToolsExchange public members

        /// <summary>
        /// Gets the active device identifier.
        /// </summary>
        /// <value>
        /// The active device identifier.
        /// </value>
        public IInstrument ActiveInstrument => _activeInstrument;

        /// <summary>
        /// Gets the devices.
        /// </summary>
        /// <value>
        /// The devices.
        /// </value>
        public IList<IInstrument> Instruments { get; set; }

        #endregion

        #region IInstrumenToolsExchange public members

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public InstrumentType InstrumentType => InstrumentType.AutomatchicVision;

        #endregion

        #region IDataExchange public members

        /// <summary>
        /// Gets the display name of the driver.
        /// </summary>
        /// <value>
        /// The name of the driver.
        /// </value>
        public string DisplayName => "AutomatchicVision";

        /// <summary>
        /// Gets the name of the image.
        /// </summary>
        /// <value>
        /// The name of the image.
        /// </value>
        public string ImageName => "AutomatchicVision";

        /// <summary>
        /// Gets the port identifier.
        /// </summary>
        /// <value>
        /// The port identifier.
        /// </value>
        public string PortIdentifier { get; set; }

        public void Usb_DeviceAdded(string identifier = null)
        {

        }

        public void Usb_DeviceRemoved()
        {

        }
        #endregion

        #region IDisposable Support
        public void Dispose()
        {
            // Cancel is called only when cancellation has not already been requested.
            if (!_cancellationTokenSource.IsCancellationRequested)
                _cancellationTokenSource.Cancel();

            if (_amvDriverInternal != null)
            {
                // The throwing DriverDisposing handler is removed first, so it cannot run during
                // the disposal below.
                _amvDriverInternal.DriverDisposing -= OnDriverDisposed;
            }

            lock (_lockObject)
            {
                // The state and lists are cleared under the shared lock, so they are not changed
                // part-way through a connect or disconnect handler.
                _activeInstrument = null;
                _amvConnections.Clear();
                Instruments.Clear();

                // Assigning null removes every external subscriber from both events.
                Synchronize = null;
                ConnectionChanged = null;

                _amvDriverInternal?.Dispose();
            }
        }

        #endregion
    }
}
