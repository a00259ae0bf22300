/*
 * Finds measuring instruments on serial ports, keeps one connection per port number, and runs
 * device commands against the connection the caller picks. GetInstruments and GetInstrument probe
 * ports through TryGetInstrument. Each probe opens the shared SerialJsonDeviceDriver, asks for
 * device info, and hands the reply to the derived driver's GetConnectedInstrumentInfo, which
 * builds the setup information that CreateConnection stores. Connect selects one stored connection
 * as CurrentConnection and fills the Last* caches; every later command method needs it and goes
 * through ExecuteCommandWithResult, which raises the started, failed and finished events. With
 * auto-detection on, port-change events remove connections whose port disappeared and probe new
 * ports. A static lock guards the connection list during scans, port changes and disposal.
 */
using AN.Drivers.Variable.Interfaces;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.EventArgs;
using AN.Drivers.Variable.Exceptions;
using AN.Drivers.Variable.Commands;
using AN.Drivers.Variable.Commands.BaseCommands;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Driver;
using AN.Drivers.Variable.Info;
using AN.Drivers.Variable.Validators;
using AN.Serialization.Instruments.Variable;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace AN.Drivers.Variable
{
    /// <summary>
    /// Derived drivers supply DeviceModel, PortSettings and GetConnectedInstrumentInfo. If
    /// GetConnectedInstrumentInfo is not overridden, the base version throws
    /// NotImplementedException inside TryGetInstrument's try block. That exception is caught, null
    /// is returned, and no port ever yields a connection.
    /// </summary>
    public abstract class VariableBaseDriver : IDisposable
    {
        /// <summary>
        /// Static, so every instance of every derived driver in the process shares this one lock.
        /// Scans, port-change handling and Dispose take it before changing Connections.
        /// </summary>
        private static readonly object SyncObject = new object();
        /// <summary>
        /// CreateConnection replaces any entry with the same port number, so the list holds at most
        /// one connection per port. Dispose sets the list to null.
        /// </summary>
        protected List<IVariableConnection> Connections { get; set; } = new List<IVariableConnection>();

        public const string Manufacturer = "Variable";

        /// <summary>
        /// Matched as a substring of the reported model by CompareDeviceModel, and written into
        /// trace messages while probing.
        /// </summary>
        protected abstract string DeviceModel { get; }

        protected VariableBaseDriver()
        {
        }

        /// <summary>
        /// A template for probing. TryGetInstrument clones it for each port. If it is null,
        /// TryGetInstrument throws VariableException, which the scan loops catch and log.
        /// </summary>
        protected abstract IVariablePortSettings PortSettings { get; set; }

        /// <summary>
        /// A new object is built on each access. TryGetInstrument sends it as the probe and parses
        /// the reply as device info.
        /// </summary>
        internal virtual BaseCommandData ConnectionCommandData => new BaseCommandData("dev_info");

        /// <summary>
        /// Expression-bodied, so the timestamp is taken at each access, which means at the moment
        /// the set-time command is sent.
        /// </summary>
        internal virtual BaseCommandData SetTimeCommandData => new SetTimeCommandData
        {
            Timestamp = Utils.GetUnixTimeStampNow()
        };

        /// <summary>
        /// Assigned only by Connect and cleared only by Disconnect. Every command method checks it
        /// first and throws VariableException when it is null.
        /// </summary>
        public IVariableConnection CurrentConnection { get; private set; }

        /// <summary>
        /// A single slot holding the command whose started event was raised last. The failed and
        /// finished handlers read it and then clear it.
        /// </summary>
        private DriverCommand? _activeCommand;

        #region Public Properties
        private bool _enableInstrumentAutoDetection;

        /// <summary>
        /// Setting the same value again does nothing, so enabling twice subscribes to
        /// PortScanner.PortsChanged only once.
        /// </summary>
        public bool EnableInstrumentAutoDetection
        {
            get => _enableInstrumentAutoDetection;
            set
            {
                if (value == _enableInstrumentAutoDetection)
                    return;
                _enableInstrumentAutoDetection = value;
                // ActivateAutoDetection reads the backing field to decide whether to subscribe, so
                // the field must be assigned first.
                ActivateAutoDetection();
            }
        }

        /// <summary>
        /// Refreshed by GetInstrumentStatus, which Connect calls. Download commands and new
        /// Worklist objects read it, so calling those before Connect passes a null status.
        /// </summary>
        public IVariableInstrumentStatus LastStatus { get; protected set; }

        /// <summary>
        /// Replaced on every GetCalibrationStatus call, including the internal calls made by
        /// IsCalibrated and the green calibration methods.
        /// </summary>
        public IVariableCalibrationStatus LastCalibrationStatus { get; protected set; }

        /// <summary>
        /// Replaced only when reading the settings succeeds; after a failed read the previous value
        /// is kept.
        /// </summary>
        public IVariableDeviceSettings LastDeviceSettings { get; protected set; }

        /// <summary>
        /// Replaced on every GetDeviceStatistics call, even when the command failed.
        /// </summary>
        public IVariableDeviceStatistics LastDeviceStatistics { get; protected set; }
        #endregion

        #region Methods
        /// <summary>
        /// With rescan false and a non-empty list, this returns the driver's own Connections list
        /// rather than a copy, and it does no model filtering. A fresh scan returns a new list.
        /// </summary>
        public IEnumerable<IVariableConnection> GetInstruments(bool rescan = false)
        {
            return ScanDevices(rescan);
        }

        public IEnumerable<IVariableConnection> GetInstruments(bool rescan, bool enableAutoDetection, string portNameFilter)
        {
            // The Where is lazy: the scan has already run, but the model filter is applied only
            // when the caller enumerates the result. A connection whose reported model is "X-200
            // Pro" passes when DeviceModel is "X-200".
            var instruments = ScanDevices(rescan, portNameFilter).Where(c => CompareDeviceModel(c.InstrumentSetupInformation.DeviceModel));
            // Assigned after the scan, so the port-change subscription starts only once the
            // initial scan is finished.
            EnableInstrumentAutoDetection = enableAutoDetection;
            return instruments;
        }

        /// <summary>
        /// Returns null when the scanner does not know the port or when the probe on it fails.
        /// </summary>
        public IVariableConnection GetInstrument(ushort portNumber, bool rescan = false)
        {
            return ScanDevices(portNumber, rescan);
        }

        /// <summary>
        /// With an empty filter, rescan clears every connection, and no rescan returns the cached
        /// list if it has any entries. With a filter, only connections whose PortFullName contains
        /// the filter (ignoring case) are involved: rescan removes just those, and no rescan
        /// returns them if any exist. Otherwise all ports whose Name contains the filter are
        /// probed. For example, filter "usb" with rescan drops a connection on a ttyUSB0 port,
        /// keeps one on ttyS1, and probes only ports with "usb" in their name.
        /// </summary>
        private IEnumerable<IVariableConnection> ScanDevices(bool reScan = true, string portNameFilter = "")
        {
            lock (SyncObject)
            {
                if (string.IsNullOrEmpty(portNameFilter))
                {
                    if (reScan)
                    {
                        // Clearing before probing means a port that no longer answers is absent
                        // from the result instead of keeping a stale connection.
                        Connections.Clear();
                    }
                    else if (Connections.Count > 0)
                    {
                        return Connections;
                    }
                }
                else
                {
                    var connectionsExisting = Connections.Where(c => c.PortSettings.PortFullName.Contains(portNameFilter, StringComparison.OrdinalIgnoreCase)).ToList();
                    if (reScan)
                    {
                        foreach (var conn in connectionsExisting)
                        {
                            Connections.Remove(conn);
                        }
                    }
                    else
                    {
                        if (connectionsExisting.Count > 0)
                        {
                            return connectionsExisting;
                        }
                    }
                }

                // Refreshes the scanner's port list, so SerialPorts below reflects the ports
                // present now.
                PortScanner.Instance.ScanAll();
                var ports = PortScanner.Instance.SerialPorts.Where(p => string.IsNullOrEmpty(portNameFilter) || p.Name.Contains(portNameFilter, StringComparison.OrdinalIgnoreCase));
                foreach (var port in ports)
                {
                    // Each port has its own try block, so an exception on one port is logged and
                    // the remaining ports are still probed.
                    try
                    {
                        Trace.TraceInformation($"{port}");
                        // Probes the port and adds a connection only when the probe returns setup
                        // information; silent ports are skipped without an exception.
                        AddVariableConnection(port);
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError($"Error in adding connection on port {port.PortNumber}: {ex.GetBaseException().Message}");
                        Trace.TraceError($"{ex}");
                    }
                }

                // Filtered again by PortFullName, so with a filter the caller receives only
                // matching connections, as a new list.
                return Connections.Where(c => string.IsNullOrEmpty(portNameFilter) || c.PortSettings.PortFullName.Contains(portNameFilter, StringComparison.OrdinalIgnoreCase)).ToList();
            }
        }

        /// <summary>
        /// An existing connection on the port is returned as is unless rescan is requested. With
        /// rescan it is removed and the port is probed again. The result is whatever Connections
        /// holds for that port afterwards, or null.
        /// </summary>
        private IVariableConnection ScanDevices(ushort portNumber, bool reScan = true)
        {
            lock (SyncObject)
            {
                var conn = Connections.FirstOrDefault(c => c.PortSettings.PortNumber == portNumber);
                if (conn != null)
                {
                    if (reScan)
                    {
                        // Removed before the scanner is asked, so a rescan of a port that has
                        // disappeared drops the old connection and returns null.
                        Connections.Remove(conn);
                    }
                    else
                    {
                        return conn;
                    }
                }
                var port = PortScanner.Instance.ScanByPortNumber(portNumber);
                if (port == null)
                {
                    return null;
                }
                try
                {
                    Trace.TraceInformation($"Manufacturer {port.Manufacturer}, Name: {port.Name}, portNr: {port.PortNumber}");
                    AddVariableConnection(port);
                }
                catch (Exception ex)
                {
                    Trace.TraceError($"Error in adding connection on port {port.PortNumber}: {ex.GetBaseException().Message}");
                    Trace.TraceError($"{ex}");
                }
                return Connections.FirstOrDefault(c => c.PortSettings.PortNumber == portNumber);
            }
        }

        /// <summary>
        /// string.Contains(string) compares ordinally and with case, so "x-200" does not match a
        /// DeviceModel of "X-200". Virtual so derived drivers can use a different rule.
        /// </summary>
        protected virtual bool CompareDeviceModel(string deviceModel)
        {
            return deviceModel.Contains(DeviceModel);
        }

        /// <summary>
        /// Starts the monitor service whether detection is being turned on or off. PortsChanged is
        /// static, so while the driver is subscribed the event keeps a reference to it.
        /// </summary>
        private void ActivateAutoDetection()
        {
            SerialPortMonitorService.Instance.StartService();
            if (_enableInstrumentAutoDetection)
            {
                PortScanner.PortsChanged += OnPortsChanged;
            }
            else
            {
                PortScanner.PortsChanged -= OnPortsChanged;
            }
        }

        /// <summary>
        /// Returns null on a CommunicationException, on any other exception, or when no reply had a
        /// plausible date. The shared device driver is opened and closed once per port, so probes
        /// run one after another; scan callers hold SyncObject while probing.
        /// </summary>
        internal ISetupInformation TryGetInstrument(ISerialPortInfo port)
        {
            Trace.TraceInformation($"Scanning for Variable device on port: {port}");
            // The clone is pointed at this port, so the shared template keeps its own port and can
            // be cloned again for the next port.
            var connectionPortSettings = PortSettings?.Clone();

            if (connectionPortSettings == null)
            {
                throw new VariableException("Port settings not available.");
            }

            connectionPortSettings.UpdatePort(port.PortNumber, port.Name);

            Trace.TraceInformation($"Start scanning {DeviceModel}");
            Trace.TraceInformation($"Port settings: {connectionPortSettings}");
            string[] response = null;
            try
            {
                // Opened inside the try block, so the finally block closes the device driver even
                // when Open itself throws.
                SerialJsonDeviceDriver.Instance.Open(connectionPortSettings);
                var noValidReply = true;
                // we need two attempts to get a realistic result, ZTC probably has some delay on first scan after power is turned on
                for (var i = 0; i < 2; i++)
                {
                    response = SerialJsonDeviceDriver.Instance.ExecuteCommand(ConnectionCommandData, true, false);
                    var devInfo = GetDeviceInfoCommandData.DeserializeFromJson(response);

                    // Example: the first reply reports 1970, so the current time is sent and the
                    // loop runs again. The second reply reports the current year, so noValidReply
                    // becomes false and the reply is passed on.
                    if (devInfo.CurrentTime.Year < 2000)
                    {
                        Trace.TraceInformation($"Current date on device is {devInfo.CurrentTime:yyyy-MM-dd} so setting time on device.");
                        // SetTimeCommandData is read here, so its timestamp is the time of this
                        // call.
                        SerialJsonDeviceDriver.Instance.ExecuteCommand(SetTimeCommandData, true, false);
                        continue;
                    }

                    noValidReply = false;
                    break;
                }
                // noValidReply stays true only if both replies reported a year before
                // 2000. In that case null is returned and no connection is made for the port. A
                // reply from 2000 on ends the loop and is turned into setup information by
                // GetConnectedInstrumentInfo.
                return noValidReply ? null : GetConnectedInstrumentInfo(response, connectionPortSettings);
            }
            catch (CommunicationException)
            {
                return null;
            }
            catch (Exception ex)
            {
                Trace.TraceInformation($"Trying scanning for Variable {DeviceModel} with {ConnectionCommandData.Cmd} does not return complete result: {response}.{Environment.NewLine}{ex.Message}{Environment.NewLine}{ex.StackTrace}.");
                return null;
            }
            finally
            {
                // Always runs, so the shared device driver is free for the next port's probe or
                // for command execution.
                SerialJsonDeviceDriver.Instance.Close();
            }
        }

        /// <summary>
        /// Virtual so derived drivers can change how a probed port becomes a connection. A null
        /// probe result adds nothing and raises no error.
        /// </summary>
        internal virtual void AddVariableConnection(ISerialPortInfo portInfo)
        {
            var setupInformation = TryGetInstrument(portInfo);
            if (setupInformation != null)
            {
                CreateConnection(setupInformation);
            }
        }

        /// <summary>
        /// Public and takes no lock of its own; the scan paths call it while already holding
        /// SyncObject. The new connection replaces any existing entry with the same port number, so
        /// a reprobed port ends up with exactly one entry.
        /// </summary>
        public IVariableConnection CreateConnection(ISetupInformation setupInfo)
        {
            Trace.TraceInformation($"Creation connection: [{setupInfo}]");
            var connection = new VariableConnection(setupInfo);

            var existingConnection = Connections.FirstOrDefault(c => c.PortSettings.PortNumber == connection.PortSettings.PortNumber);
            if (existingConnection != null)
            {
                Connections.Remove(existingConnection);
            }
            Connections.Add(connection);
            Trace.TraceInformation($"Added connection: {connection}");
            return connection;
        }

        /// <summary>
        /// Receives the raw reply lines of the connection probe and the cloned per-port settings,
        /// and must return the setup information used to build a connection.
        /// </summary>
        protected virtual ISetupInformation GetConnectedInstrumentInfo(string[] scanResult, IVariablePortSettings portSettings)
        {
            throw new NotImplementedException("GetConnectedInstrumentInfo in BaseDriver");
        }

        /// <summary>
        /// Checks the scanner's last known port list without rescanning, and requires a stored
        /// connection with the same model, manufacturer and serial number. The argument itself need
        /// not be the same instance as the stored one.
        /// </summary>
        public void Connect(IVariableConnection connection)
        {
            var portExists = PortScanner.Instance.SerialPorts.ToList().Exists(x =>
                x.PortNumber == connection.InstrumentSetupInformation.PortSettings.PortNumber);
            var connectionExists = Connections.Exists(x =>
                x.InstrumentSetupInformation.DeviceModel == connection.InstrumentSetupInformation.DeviceModel
                && x.InstrumentSetupInformation.Manufacturer == connection.InstrumentSetupInformation.Manufacturer
                && x.InstrumentSetupInformation.SerialNumber == connection.InstrumentSetupInformation.SerialNumber);
            if (!portExists || !connectionExists)
            {
                throw new VariableException("Connection is no longer valid.");
            }
            // Assigned before the four reads below because each of them sends its command over
            // CurrentConnection. Together they fill LastStatus, LastCalibrationStatus,
            // LastDeviceSettings and LastDeviceStatistics.
            CurrentConnection = connection;
            GetInstrumentStatus();
            GetCalibrationStatus();
            GetDeviceSettings();
            GetDeviceStatistics();
        }

        /// <summary>
        /// A null argument always clears the current connection. Otherwise the argument must match
        /// the current connection by model, manufacturer and serial number, or a VariableException
        /// is thrown, which includes the case where nothing is connected. Only the reference is
        /// cleared; no port is opened or closed here.
        /// </summary>
        public void Disconnect(IVariableConnection connection = null)
        {
            if (connection == null || (CurrentConnection != null
                && CurrentConnection.InstrumentSetupInformation.DeviceModel == connection.InstrumentSetupInformation.DeviceModel
                && CurrentConnection.InstrumentSetupInformation.Manufacturer == connection.InstrumentSetupInformation.Manufacturer
                && CurrentConnection.InstrumentSetupInformation.SerialNumber == connection.InstrumentSetupInformation.SerialNumber))
            {
                CurrentConnection = null;
                return;
            }
            throw new VariableException("Cannot disconnect a connection that is not the current connection.");
        }

        public bool IsConnected()
        {
            return CurrentConnection != null;
        }

        /// <summary>
        /// Raised by ExecuteCommandWithResult for each command, with the current connection and the
        /// command name in CommandExecutionEventArgs.
        /// </summary>
        public event InstrumentConnectionHandler CommandExecutionStarted;
        public event InstrumentConnectionHandler CommandExecutionFailed;
        public event InstrumentConnectionHandler CommandExecutionFinished;
        /// <summary>
        /// Raised at the end of OnPortsChanged with the scanner's event arguments, after the
        /// connection list has been brought up to date.
        /// </summary>
        public event EventHandler<PortsChangedEventArgs> ConnectionChanged;

        protected void InvokeCommandExecutionStarted(DriverCommand commandBeingExecuted)
        {
            _activeCommand = commandBeingExecuted;
            // Stores the command before raising the event, so the failed and finished handlers can
            // report its name.
            CommandExecutionStarted?.Invoke(new CommandExecutionEventArgs(CurrentConnection, _activeCommand.ToString(), null));
        }

        /// <summary>
        /// With no subscriber, the exception is thrown again out of ExecuteCommandWithResult and
        /// the finished event is not raised. With subscribers, the exception goes to them and the
        /// command simply reports false. Because _activeCommand is cleared first, it is reset
        /// either way.
        /// </summary>
        protected void InvokeCommandExecutionFailed(Exception exception)
        {
            var command = _activeCommand?.ToString();
            _activeCommand = null;
            if (CommandExecutionFailed == null)
            {
                throw exception;
            }
            CommandExecutionFailed.Invoke(new CommandExecutionEventArgs(CurrentConnection, command, exception));
        }

        protected void InvokeCommandExecutionFinished()
        {
            var command = _activeCommand?.ToString();
            _activeCommand = null;
            // Also raised after a failure that subscribers handled, so a failed command produces
            // failed followed by finished.
            CommandExecutionFinished?.Invoke(new CommandExecutionEventArgs(CurrentConnection, command, null));
        }

        /// <summary>
        /// Runs in three steps under the lock. It removes connections whose port is no longer
        /// listed, clears CurrentConnection if its port vanished, and probes every listed port that
        /// has no connection. That last step includes ports that are still present but failed an
        /// earlier probe, so they are probed again on each change.
        /// </summary>
        private void OnPortsChanged(object sender, PortsChangedEventArgs e)
        {
            lock (SyncObject)
            {
                // Remove missing devices
                var connsToRemove = new List<IVariableConnection>();
                // Removals are collected first and applied afterwards because a List cannot be
                // modified while it is being enumerated.
                foreach (var connection in Connections)
                {
                    if (!e.SerialPortsInfo.ToList().Exists(p =>
                        p.PortNumber == connection.PortSettings.PortNumber))
                    {
                        connsToRemove.Add(connection);
                    }
                }

                foreach (var conn in connsToRemove)
                {
                    Connections.Remove(conn);
                }


                if (CurrentConnection != null
                    && !e.SerialPortsInfo.ToList().Exists(p => p.PortNumber == CurrentConnection.PortSettings.PortNumber))
                {
                    // Called with no argument, so the current connection is cleared
                    // unconditionally and cannot throw the mismatch exception.
                    Disconnect();
                }

                // Add new devices
                var portsToAdd = new List<ISerialPortInfo>();

                foreach (var portInfo in e.SerialPortsInfo)
                {
                    if (!Connections.Exists(c =>
                        c.PortSettings.PortNumber == portInfo.PortNumber))
                    {
                        portsToAdd.Add(portInfo);
                    }
                }

                foreach (var port in portsToAdd)
                {
                    // Each port has its own try block, so one failing probe does not stop the
                    // others from being added.
                    try
                    {
                        AddVariableConnection(port);
                        Trace.TraceInformation($"Device is Connected to {port.Name}.");
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError($"Failed to connect device to {port.Name}: {ex.GetBaseException()}");
                    }
                }
            }

            // Raised after the lock is released, and even when every probe failed.
            ConnectionChanged?.Invoke(this, e);
        }


        /// <summary>
        /// Sends a raw command string over the current connection; a null multiline flag is treated
        /// as false. The reply text is returned whether or not the command succeeded.
        /// </summary>
        internal string TestCommand(string cmd, bool? hasMultilineResponse = null)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }

            var command = new TestCommand(CurrentConnection, cmd, hasMultilineResponse ?? false, 50);
            if (!ExecuteCommandWithResult<TestCommandData>(command))
            {
                Trace.TraceError("AMX TestCommand failed.");
            }
            return command.Result.Result;
        }

        /// <summary>
        /// Like most command methods below, this throws when nothing is connected, logs a failure
        /// instead of throwing it, and returns whatever result the command object holds.
        /// </summary>
        public DateTime GetTime()
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }

            var command = new GetTimeCommand(CurrentConnection);
            if (!ExecuteCommandWithResult<GetTimeCommandData>(command))
            {
                Trace.TraceError($"AMX GetTime failed: {command.ErrorMessage}.");
            }
            return command.Result.CurrentTime;
        }

        public bool SetTime(DateTime localTime)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }

            var command = new SetTimeCommand(CurrentConnection, localTime);
            // The result type is GetTimeCommandData, but only the success flag is returned to the
            // caller.
            var result = ExecuteCommandWithResult<GetTimeCommandData>(command);
            if (!result)
            {
                Trace.TraceError($"AMX SetTime failed: {command.ErrorMessage}.");
            }
            return result;
        }

        public bool SetDeviceType(AmxDeviceType amxDeviceType, long token)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }

            var command = new SetDeviceTypeCommand(CurrentConnection, amxDeviceType, token);
            if (!ExecuteCommandWithResult<bool>(command))
            {
                Trace.TraceError($"AMX SetDeviceType failed: {command.ErrorMessage}.");
            }
            // Returns the command's own boolean result, not the success flag from execution.
            return command.Result;
        }

        public AmxDeviceType GetDeviceType()
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }

            var command = new GetDeviceTypeCommand(CurrentConnection);
            if (!ExecuteCommandWithResult<DeviceTypeCommandData>(command))
            {
                Trace.TraceError($"AMX GetDeviceType failed: {command.ErrorMessage}.");
            }

            return command.Result.DeviceType;
        }

        public bool ArePinsPressed()
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }

            var command = new GetContactInfoCommand(CurrentConnection);
            if (!ExecuteCommandWithResult<GetContactInfoCommandData>(command))
            {
                Trace.TraceError($"AMX ArePinsPressed failed: {command.ErrorMessage}.");
            }
            // Falls back to false when the command produced no result.
            return command.Result?.ArePinsPressed ?? false;
        }

        /// <summary>
        /// A missing result becomes an empty string in the out parameter, and the return value is
        /// Utils.AreDiagnosticsOk's verdict on that text.
        /// </summary>
        public bool GetAreDeviceDiagnosticsOk(out string diagnosticsResult)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }
            var command = new GetDiagnosticsCommand(CurrentConnection);
            if (!ExecuteCommandWithResult<GetDiagnosticsCommandData>(command))
            {
                Trace.TraceError($"AMX GetAreDeviceDiagnosticsOk failed: {command.ErrorMessage}.");
            }

            diagnosticsResult = command.Result.Result ?? string.Empty;
            return Utils.AreDiagnosticsOk(diagnosticsResult);
        }

        #region Statistics
        public IVariableDeviceStatistics GetDeviceStatistics()
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }

            var command = new GetDeviceStatisticsCommand(CurrentConnection);
            if (!ExecuteCommandWithResult<GetDeviceStatisticsCommandData>(command))
            {
                Trace.TraceError($"AMX GetDeviceStatus failed: {command.ErrorMessage}.");
            }

            // Wraps the command result even after a failure, and the cache is overwritten
            // regardless.
            var deviceStatistics = new AMXDeviceStatistics(command.Result);
            LastDeviceStatistics = deviceStatistics;
            return deviceStatistics;

        }
        #endregion

        #region Status and Calibration
        public IVariableInstrumentStatus GetInstrumentStatus()
        {
            return GetInstrumentStatus(CurrentConnection);
        }

        /// <summary>
        /// The null check is made on the parameter, while the status is built from
        /// CurrentConnection's setup information. The public overload passes CurrentConnection, so
        /// the two are the same object.
        /// </summary>
        private IVariableInstrumentStatus GetInstrumentStatus(IVariableConnection connection)
        {
            if (connection == null)
            {
                throw new VariableException("No connection with instrument.");
            }

            var command = new GetDeviceInfoCommand(connection);
            if (!ExecuteCommandWithResult<GetDeviceInfoCommandData>(command))
            {
                Trace.TraceError($"AMX GetInstrumentStatus failed: {command.ErrorMessage}.");
            }
            var deviceStatus = AMXInstrumentStatus.CreateFromDeviceInfo(CurrentConnection.InstrumentSetupInformation, command.Result);
            LastStatus = deviceStatus;
            return deviceStatus;
        }
        #endregion

        #region Measure
        /// <summary>
        /// The calibration check runs before any measuring command is sent. IsCalibrated itself
        /// sends a calibration-info command, raises its own events and refreshes
        /// LastCalibrationStatus. The download runs only if the measurement succeeded; when either
        /// step fails, the download command's default result is returned.
        /// </summary>
        public AmxMeasurement Measure(bool downloadHistogram = false, bool requireCalibration = true)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }

            var measureCommand = new MeasureCommand(CurrentConnection, MeasurementType.Regular, 0);
            // The download command is given LastStatus as it is at this point, which comes from
            // the last GetInstrumentStatus call.
            var downloadCommand = new DownloadLastMeasurementCommand(CurrentConnection, LastStatus, downloadHistogram);
            if (requireCalibration && !IsCalibrated())
            {
                throw new CommandException("Instrument is not calibrated.", DriverCommand.Measure);
            }


            var success = ExecuteCommandWithResult(measureCommand);
            if (success)
            {
                success = ExecuteCommandWithResult(downloadCommand);
            }

            if (!success)
            {
                Trace.TraceError($"AMX Measure failed: {measureCommand.ErrorMessage}.");
            }
            return downloadCommand.Result;
        }

        /// <summary>
        /// Measures against one worklist item, then downloads that item and returns the first
        /// record of the download.
        /// </summary>
        public IWorklistRecord PerformWorklistMeasurement(int worklistItemId, bool requireCalibration = true)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }

            var measureCommand = new MeasureCommand(CurrentConnection, MeasurementType.Worklist, worklistItemId);
            var downloadCommand = new WorklistDownloadCommand(CurrentConnection, worklistItemId, LastStatus);

            if (requireCalibration && !IsCalibrated())
            {
                throw new CommandException("Instrument is not calibrated.", DriverCommand.Measure);
            }

            var success = ExecuteCommandWithResult(measureCommand);
            if (success)
            {
                success = ExecuteCommandWithResult(downloadCommand);
            }

            if (!success)
            {
                Trace.TraceError($"AMX PerformWorklistMeasurement failed: {measureCommand.ErrorMessage}.");
            }

            return downloadCommand.Result.First();
        }

        /// <summary>
        /// Downloads whatever the instrument holds as its last measurement without starting a new
        /// one.
        /// </summary>
        public AmxMeasurement DownloadLastMeasurement(bool downloadHistogram = false)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }
            var downloadCommand = new DownloadLastMeasurementCommand(CurrentConnection, LastStatus, downloadHistogram);
            if (!ExecuteCommandWithResult(downloadCommand))
            {
                Trace.TraceError($"AMX DownloadLastMeasurement failed: {downloadCommand.ErrorMessage}.");
            }
            return downloadCommand.Result;
        }

        internal bool DeleteMeasurementsFromHistory(DateTime start, DateTime end)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }
            var getCalibrationDatesCommand = new GetCalibrationInfoCommand(CurrentConnection);
            return ExecuteCommandWithResult(getCalibrationDatesCommand);
        }
        #endregion Measure

        /// <summary>
        /// Raises started, runs the command, and on an exception stores its message in ErrorMessage
        /// and raises failed; finished follows in every case unless failed rethrows. The command's
        /// payload stays in command.Result. Returns false after any caught exception.
        /// </summary>
        internal virtual bool ExecuteCommandWithResult<T>(BaseCommand<T> command)
        {
            var success = false;
            InvokeCommandExecutionStarted(command.DriverCommand);
            try
            {
                success = command.Execute();
            }
            catch (Exception ex)
            {
                command.ErrorMessage = ex.Message;
                InvokeCommandExecutionFailed(ex);
            }
            InvokeCommandExecutionFinished();
            return success;
        }

        #region Calibration
        /// <summary>
        /// A null calibration status counts as not calibrated. Exceptions are logged and rethrown.
        /// </summary>
        public bool IsCalibrated()
        {
            try
            {
                return GetCalibrationStatus()?.IsCalibrated() ?? false;
            }
            catch (Exception ex)
            {
                Trace.TraceError($"IsCalibrated failed: {ex.Message}", ex.StackTrace);
                throw;
            }
        }

        public IVariableCalibrationStatus GetCalibrationStatus()
        {
            return GetCalibrationStatus(CurrentConnection);
        }

        private IVariableCalibrationStatus GetCalibrationStatus(IVariableConnection connection)
        {
            if (connection == null)
            {
                throw new VariableException("No connection with instrument.");
            }

            var command = new GetCalibrationInfoCommand(connection);
            if (!ExecuteCommandWithResult(command))
            {
                Trace.TraceError($"AMX GetCalibrationStatus failed: {command.ErrorMessage}.");
            }
            // Built and cached even when the command failed, so LastCalibrationStatus always
            // reflects the latest attempt.
            var calibrationStatus = new CalibrationStatus(command.Result);
            LastCalibrationStatus = calibrationStatus;
            return calibrationStatus;
        }

        /// <summary>
        /// Runs the white tile calibration only; no measurement is downloaded.
        /// </summary>
        public bool CalibrateWhiteFirst()
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }
            var command = new CalibrateCommand(CurrentConnection, MeasurementType.FieldWhiteTile);
            var success = ExecuteCommandWithResult(command);
            if (!success)
            {
                Trace.TraceError($"AMX CalibrateWhite failed: {command.ErrorMessage}.");
            }

            return success;
        }

        /// <summary>
        /// On failure the out value is null. On success the white calibration measurement is
        /// downloaded with a separate command.
        /// </summary>
        public bool CalibrateWhiteRepeat(out AmxMeasurement calibrationMeasurement)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }
            var command = new CalibrateCommand(CurrentConnection, MeasurementType.FieldWhiteTile);
            var success = ExecuteCommandWithResult(command);

            if (!success)
            {
                Trace.TraceError($"AMX CalibrateWhite failed: {command.ErrorMessage}.");
                calibrationMeasurement = null;
                return success;
            }
            calibrationMeasurement = DownloadCalibrationMeasurement(DownloadCalibrationType.FieldWhite);
            return success;
        }

        /// <summary>
        /// Reads a fresh calibration status first. If it is not calibrated, false is returned and
        /// no green command is sent.
        /// </summary>
        public bool CalibrateGreenFirst()
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }
            var calibrationStatus = GetCalibrationStatus();
            if (!calibrationStatus.IsCalibrated())
            {
                Trace.TraceError("AMX CalibrateGreen failed: Instrument is not White calibrated.");
                return false;
            }

            var command = new CalibrateCommand(CurrentConnection, MeasurementType.FieldGreenTile);
            var success = ExecuteCommandWithResult(command);
            if (!success)
            {
                Trace.TraceError($"AMX CalibrateGreen failed: {command.ErrorMessage}.");
            }

            return success;
        }

        /// <summary>
        /// Same precondition as CalibrateGreenFirst; the out value is null on every failing path
        /// and holds the green calibration measurement on success.
        /// </summary>
        public bool CalibrateGreenRepeat(out AmxMeasurement calibrationMeasurement)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }

            var calibrationStatus = GetCalibrationStatus();
            if (!calibrationStatus.IsCalibrated())
            {
                Trace.TraceError("AMX CalibrateGreen failed: Instrument is not White calibrated.");
                calibrationMeasurement = null;
                return false;
            }

            var command = new CalibrateCommand(CurrentConnection, MeasurementType.FieldGreenTile);
            var success = ExecuteCommandWithResult(command);
            if (!success)
            {
                Trace.TraceError($"AMX CalibrateGreen failed: {command.ErrorMessage}.");
                calibrationMeasurement = null;
                return success;
            }
            calibrationMeasurement = DownloadCalibrationMeasurement(DownloadCalibrationType.FieldGreen);
            return success;
        }

        /// <summary>
        /// Given LastStatus, as the other download commands are. On failure it returns whatever
        /// result the command holds.
        /// </summary>
        public AmxMeasurement DownloadCalibrationMeasurement(DownloadCalibrationType downloadCalibrationType)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }
            var command = new DownloadCalibrationMeasurementCommand(CurrentConnection, downloadCalibrationType, LastStatus);
            if (!ExecuteCommandWithResult(command))
            {
                Trace.TraceError($"AMX DownloadCalibrationMeasurement failed: {command.ErrorMessage}.");
            }
            return command.Result;
        }

        #endregion Calibration

        #region DeviceSettings
        public IVariableDeviceSettings GetDeviceSettings()
        {
            return GetDeviceSettings(CurrentConnection);
        }

        /// <summary>
        /// Unlike the statistics and calibration reads, this returns null on failure and leaves the
        /// previous LastDeviceSettings in place.
        /// </summary>
        private IVariableDeviceSettings GetDeviceSettings(IVariableConnection connection)
        {
            if (connection == null)
            {
                throw new VariableException("No connection with instrument.");
            }
            var getCommand = new GetSettingsCommand(connection);
            if (!ExecuteCommandWithResult(getCommand))
            {
                Trace.TraceError($"AMX GetDeviceSettings failed: {getCommand.ErrorMessage}.");
                return null;
            }

            var deviceSetting = new AMXDeviceSettings(getCommand.Result);
            LastDeviceSettings = deviceSetting;
            return deviceSetting;
        }

        /// <summary>
        /// SetSettingsCommand takes seven values: two labels, two validity periods in minutes,
        /// silent mode, no-strict mode and scan-on-contact. Each setter below fills only its own
        /// positions and passes null for the rest.
        /// </summary>
        public bool SetWorklistItemLabelsSetting(string worklistItemLabel1, string worklistItemLabel2)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }
            var setCommand = new SetSettingsCommand(CurrentConnection, worklistItemLabel1, worklistItemLabel2, null, null, null, null, null);
            var success = ExecuteCommandWithResult(setCommand);

            if (!success)
            {
                Trace.TraceError($"AMX SetWorklistItemLabelsSetting failed: {setCommand.ErrorMessage}.");
            }

            return success;
        }

        public bool SetCalibrationDurationSettings(int? calibrationValidPeriodInMinutes, int? greenCheckValidPeriodInMinutes)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }
            var setCommand = new SetSettingsCommand(CurrentConnection, null, null, calibrationValidPeriodInMinutes, greenCheckValidPeriodInMinutes, null, null, null);
            var success = ExecuteCommandWithResult(setCommand);

            if (!success)
            {
                Trace.TraceError($"AMX SetCalibrationDurationSetting failed: {setCommand.ErrorMessage}.");
            }

            return success;
        }

        public bool SetSilentModeSetting(bool silentMode)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }

            var setCommand = new SetSettingsCommand(CurrentConnection, null, null, null, null, silentMode, null, null);
            var success = ExecuteCommandWithResult(setCommand);

            if (!success)
            {
                Trace.TraceError($"AMX SetSilentModeSetting failed: {setCommand.ErrorMessage}.");
            }

            return success;
        }

        public bool SetForceNoStrictModeSetting(bool noStrictMode)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }

            var setCommand = new SetSettingsCommand(CurrentConnection, null, null, null, null, null, noStrictMode, null);
            var success = ExecuteCommandWithResult(setCommand);

            if (!success)
            {
                Trace.TraceError($"AMX SetForceNoStrictModeSetting failed: {setCommand.ErrorMessage}.");
            }

            return success;
        }

        public bool SetScanOnContactSetting(bool scanOnContact)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }

            var setCommand = new SetSettingsCommand(CurrentConnection, null, null, null, null, null, null, scanOnContact);
            var success = ExecuteCommandWithResult(setCommand);

            if (!success)
            {
                Trace.TraceError($"AMX SetScanOnContactSetting failed: {setCommand.ErrorMessage}.");
            }

            return success;
        }
        #endregion

        #region Worklist
        public IWorklistRecord CreateWorklistItem(string name)
        {
            // Delegates with null labels.
            return CreateWorklistItem(name, null, null);
        }

        public IWorklistRecord CreateWorklistItem(string name, string label1, string label2)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }

            // Validation runs before any command is sent to the instrument.
            WorklistInputValidator.ValidateAndThrowCreateWorklistItem(name, label1, label2);

            var command = new WorklistCreateItemCommand(CurrentConnection, name, label1, label2);
            if (!ExecuteCommandWithResult(command))
            {
                Trace.TraceError($"AMX CreateWorklistItem failed: {command.ErrorMessage}.");
                return null;
            }

            // Reads the new item back by the id from the reply. If the item has a measurement,
            // this also downloads it.
            return GetWorkListItem(command.Result.Id);
        }

        /// <summary>
        /// The worklist is read back even when setting it failed, so the caller sees the
        /// instrument's actual list.
        /// </summary>
        public IWorklist SetWorklist(params string[] worklistItems)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }

            WorklistInputValidator.ValidateAndThrowSetWorklist(worklistItems);

            var command = new WorklistSetCommand(CurrentConnection, worklistItems);
            if (!ExecuteCommandWithResult(command))
            {
                Trace.TraceError($"AMX SetWorklist failed: {command.ErrorMessage}.");
            }

            return GetWorklistWithoutMeasurements();
        }

        public IWorklist GetWorklistWithoutMeasurements()
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }
            var getCommand = new WorklistGetCommand(CurrentConnection);
            if (!ExecuteCommandWithResult(getCommand))
            {
                Trace.TraceError($"AMX GetWorklist failed: {getCommand.ErrorMessage}.");
                // On failure this returns an empty worklist tagged with LastStatus's serial number
                // rather than null.
                return new Worklist(LastStatus.SerialNumber);
            }
            return CreateWorklistFromCommandData(getCommand.Result);
        }

        public IWorklist GetWorklist()
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }
            var worklist = new Worklist(LastStatus.SerialNumber);
            // A null item id is passed here, unlike the single-item downloads.
            var downloadCommand = new WorklistDownloadCommand(CurrentConnection, null, LastStatus);
            if (!ExecuteCommandWithResult(downloadCommand))
            {
                Trace.TraceError($"AMX GetWorklist failed: {downloadCommand.ErrorMessage}.");
                return new Worklist(LastStatus.SerialNumber);
            }

            worklist.AddRange(downloadCommand.Result);
            return worklist;
        }

        /// <summary>
        /// A null reply or an empty item list gives an empty worklist; otherwise each item is
        /// converted in the instrument's order.
        /// </summary>
        private IWorklist CreateWorklistFromCommandData(WorklistGetCommandData instrumentCommandData)
        {
            var worklist = new Worklist(LastStatus.SerialNumber);
            if (instrumentCommandData == null || instrumentCommandData.Items.IsNullOrEmpty())
            {
                return worklist;
            }

            foreach (var instrumentWorklistItem in instrumentCommandData.Items)
            {
                var worklistRecord = WorklistItemConverter.ConvertToWorklistRecord(instrumentWorklistItem);
                worklist.Add(worklistRecord);
            }

            return worklist;
        }

        public IWorklistRecord GetWorkListItem(int id)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }
            var command = new WorklistGetItemCommand(CurrentConnection, id);
            if (!ExecuteCommandWithResult(command))
            {
                Trace.TraceError($"AMX GetWorklistItem failed: {command.ErrorMessage}.");
                return null;
            }
            return DownloadMeasurementForWorklistItem(command.Result);
        }

        /// <summary>
        /// A null newOrder is passed through to the command unchanged.
        /// </summary>
        public IWorklistRecord UpdateWorklistItem(int id, int? newOrder, string newName, string newLabel1, string newLabel2)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }

            WorklistInputValidator.ValidateAndThrowUpdateWorklistItem(newName, newLabel1,  newLabel2);

            var command = new WorklistUpdateItemCommand(CurrentConnection, id, newOrder, newName, newLabel1, newLabel2);
            if (!ExecuteCommandWithResult(command))
            {
                Trace.TraceError($"AMX UpdateWorklistItem failed: {command.ErrorMessage}.");
                return null;
            }
            return DownloadMeasurementForWorklistItem(command.Result);
        }

        public IWorklist DeleteWorklistItem(int id)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }
            var command = new WorklistDeleteItemCommand(CurrentConnection, id);
            if (!ExecuteCommandWithResult(command))
            {
                Trace.TraceError($"AMX DeleteWorklistItem failed: {command.ErrorMessage}.");
                return new Worklist(LastStatus.SerialNumber);
            }

            // The delete reply carries the remaining items, so no extra read is needed.
            return CreateWorklistFromCommandData(command.Result);
        }

        public bool ClearWorklist()
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }
            var command = new WorklistClearCommand(CurrentConnection);
            if (!ExecuteCommandWithResult(command))
            {
                Trace.TraceError($"AMX ClearWorklist failed: {command.ErrorMessage}.");
            }
            return command.Result;
        }

        /// <summary>
        /// Items without a measurement are returned as converted. Otherwise the download is
        /// executed directly rather than through ExecuteCommandWithResult, so no events are raised
        /// and its exceptions reach the caller.
        /// </summary>
        private IWorklistRecord DownloadMeasurementForWorklistItem(WorklistGetItemResultCommandData item)
        {
            var worklistRecord = WorklistRecord.CreateFromCommandDataItem(item);
            if (!worklistRecord.HasMeasurement)
            {
                return worklistRecord;
            }

            var downloadCommand = new WorklistDownloadCommand(CurrentConnection, item.Id, LastStatus);
            downloadCommand.Execute();
            return downloadCommand.Result.First();
        }
        #endregion Worklist

        #region Firmware
        /// <summary>
        /// Null or empty firmware is rejected before anything is sent. The return value is the
        /// command's own result.
        /// </summary>
        public bool UpdateMainFirmware(IList<byte> mainFirmwareBytes)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }

            if (mainFirmwareBytes == null || !mainFirmwareBytes.Any())
            {
                throw new VariableException("No main firmware bytes to update.");
            }

            var command = new UpdateMainFirmwareDfuCommand(CurrentConnection, mainFirmwareBytes);
            if (!ExecuteCommandWithResult(command))
            {
                Trace.TraceError($"AMX UpdateMainFirmware failed: {command.ErrorMessage}.");
            }
            return command.Result;
        }

        /// <summary>
        /// Same checks and result handling as UpdateMainFirmware, for the secondary firmware image.
        /// </summary>
        public bool UpdateSecondaryFirmware(IList<byte> secondaryFirmwareBytes)
        {
            if (CurrentConnection == null)
            {
                throw new VariableException("No connection with instrument.");
            }
            if (secondaryFirmwareBytes == null || !secondaryFirmwareBytes.Any())
            {
                throw new VariableException("No secondary firmware bytes to update.");
            }

            var command = new UpdateSecondaryFirmwareDfuCommand(CurrentConnection, secondaryFirmwareBytes);
            if (!ExecuteCommandWithResult(command))
            {
                Trace.TraceError($"AMX UpdateSecondaryFirmware failed: {command.ErrorMessage}.");
            }
            return command.Result;
        }

        #endregion Firmware
        #endregion Methods

        #region Disposable
        /// <summary>
        /// Dispose does the same work whether disposing is true or false.
        /// </summary>
        ~VariableBaseDriver()
        {
            Dispose(false);
        }

        /// <summary>
        /// First clears CurrentConnection, then empties the list and sets it to null under the
        /// lock, and unsubscribes from port changes if detection was on. A second call finds
        /// Connections null and returns after the disconnect check.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (IsConnected())
            {
                Disconnect();
            }

            if (Connections == null)
                return;
            lock (SyncObject)
            {
                Connections.Clear();
                Connections = null;
                if (_enableInstrumentAutoDetection)
                {
                    PortScanner.PortsChanged -= OnPortsChanged;
                    _enableInstrumentAutoDetection = false;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from running Dispose a second time.
            GC.SuppressFinalize(this);
        }
        #endregion Disposable
    }
}
