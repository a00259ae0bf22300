/*
 * Wraps one DriverAMX instance so that Automatchic X instruments appear to the instrument manager
 * as an ISpectroDriver. The constructor loads the instruments already present. After that,
 * _connections follows the AMX driver's port insertion and removal events, and each change raises
 * ConnectionChanged with a new AutomatchicX wrapper. Worklist calls find the connection whose port
 * name equals the instrument id, connect to it, then work through DriverAMX. A single static lock
 * serialises access to the connection list and to these device calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AN.Drivers.Variable;
using AN.Drivers.Variable.Interfaces;
using AN.Drivers.Variable.Driver;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.EventArgs;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.EventArgs;
using AN.InstrumentManager.UI.Extensions;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.InstrumentEngine.Instruments;
using AN.IM.Shared.Logger;
using CommandExecutionEventArgs = AN.Drivers.Variable.EventArgs.CommandExecutionEventArgs;
using ConnectionChangedEventArgs = AN.InstrumentManager.Common.EventArgs.ConnectionChangedEventArgs;
using InstrumentEventArgs = AN.InstrumentManager.Common.EventArgs.InstrumentEventArgs;
using IWorklist = AN.InstrumentManager.Common.DataEntities.Worklist;

namespace AN.InstrumentManager.UI.InstrumentEngine.Drivers;

public class AutomatchicXDriver : ISpectroDriver, IDisposable
{
    /// <summary>
    /// Known AMX connections, at most one per port name when added through AddInstrument; read and
    /// written under lockObject, except in GetInstruments.
    /// </summary>
    private readonly List<IVariableConnection> _connections = new();
    private readonly DriverAMX _driverAmx;
    private readonly ILogger _logger;
    /// <summary>
    /// Static, so one lock is shared by every AutomatchicXDriver instance in the process.
    /// </summary>
    private static readonly object lockObject = new();

    public AutomatchicXDriver(ILogger logger)
    {
        _logger = logger;
        _driverAmx = new DriverAMX();
        // All four subscriptions are removed again in Dispose(true); the three command handlers
        // only write to the log.
        _driverAmx.CommandExecutionStarted += DriverAmxOnCommandExecutionStarted;
        _driverAmx.CommandExecutionFinished += DriverAmxOnCommandExecutionFinished;
        _driverAmx.CommandExecutionFailed += DriverAmxOnCommandExecutionFailed;
        _driverAmx.ConnectionChanged += PortChanged;

        // Instruments found here raise no ConnectionChanged, since no listener can be attached
        // while the constructor is still running.
        InitializeInstruments();
    }

    public event EventHandler<InstrumentEventArgs> ConnectionChanged;

    private void PortChanged(object sender, PortsChangedEventArgs portsChangedArgs)
    {
        try
        {
            switch (portsChangedArgs.EventType)
            {
                case EventType.Insertion:
                    // One insertion event can report several ports; each goes through
                    // AddInstrument, which may skip it.
                    foreach (var connection in portsChangedArgs.SerialPortsInfo) AddInstrument((ushort)connection.PortNumber);
                    break;
                case EventType.Removal:
                    // The removal event's port list is not used; RemoveInstrument works out what
                    // disappeared by comparing lists.
                    RemoveInstrument();
                    break;
            }
        }
        catch (Exception ex)
        {
            // Exceptions are logged and not rethrown, so they never reach the AMX driver that
            // raised the event.
            _logger.LogError("Error handling connection changed event", ex);
        }
    }

    private void AddInstrument(ushort portNumber)
    {
        lock (lockObject)
        {
            // A null result leaves the list unchanged and raises no event.
            var connection = _driverAmx.GetInstrument(portNumber, false);

            if (connection == null)
                return;

            //prevent the same port to be added multiple times ( its arguably a bug in AMX driver)
            if (_connections.Any(x => x.PortSettings.PortName == connection.PortSettings.PortName))
                return;

            _connections.Add(connection);
            InvokeConnectionChanged(new ConnectionChangedEventArgs(new AutomatchicX(connection, this), true));
        }
    }

    private void RemoveInstrument()
    {
        lock (lockObject)
        {
            var compareConnections = _driverAmx.GetInstruments(false).ToArray();
            // Set difference under VariableConnectionComparer, copied to an array first so
            // _connections can be changed inside the loop; e.g. held {COM3, COM5}, driver reports
            // {COM3}, so only COM5 is removed and one event is raised.
            var removedInstruments = _connections.ToList().Except(compareConnections, new VariableConnectionComparer()).ToArray();
            foreach (var instrument in removedInstruments)
            {
                _connections.Remove(instrument);

                // A new wrapper is built just for the event and marked inactive and disconnected
                // so listeners can drop the instrument.
                var removedDevice = new AutomatchicX(instrument, this)
                {
                    IsActive = false,
                    IsConnected = false
                };

                InvokeConnectionChanged(new ConnectionChangedEventArgs(removedDevice, false));
            }
        }
    }

    private void InitializeInstruments()
    {
        lock (lockObject)
        {
            var connections = _driverAmx.GetInstruments(true, true, null);
            foreach (var connection in connections!) _connections.Add(connection);
        }
    }

    private void DriverAmxOnCommandExecutionFailed(CommandExecutionEventArgs cmd)
    {
        _logger.LogError("AutomatchicXDriver Command: " + cmd.Command + " Ex: " + cmd.Exception.Message, cmd.Exception);
    }

    private void DriverAmxOnCommandExecutionFinished(CommandExecutionEventArgs cmd)
    {
        _logger.LogInfo("AutomatchicXDriver Command: " + cmd.Command + " finished on device:" + cmd.Connection.InstrumentSetupInformation.SerialNumber + ".", null);
    }

    private void DriverAmxOnCommandExecutionStarted(CommandExecutionEventArgs cmd)
    {
        _logger.LogInfo("AutomatchicXDriver Command: " + cmd.Command + " started on device:" + cmd.Connection.InstrumentSetupInformation.SerialNumber + ".", null);
    }

    /// <summary>
    /// Connected Active Instrument - UI references this instance only
    /// </summary>
    public IInstrument? ActiveInstrument { get; private set; }

    /// <summary>
    /// IInstrument instance collection but only serial number and Firmware are filled out
    /// </summary>
    public IList<IInstrument> Instruments
    {
        get
        {
            lock (lockObject)
                return _connections?.Select(c => (IInstrument)new AutomatchicX(c, this)).ToList() ?? new List<IInstrument>();
        }
    }

    public string DisplayName => "Automatchic X";
    public InstrumentType InstrumentType => InstrumentType.AutomatchicX;
    public string ImageName => "AutomatchicX";

    public ConnectionStateError ConnectionStateError => ConnectionStateError.NoError;

    public string? PortIdentifier { get; set; }

    public int GetInstruments()
    {
        // Reads the count without taking lockObject.
        return _connections?.Count ?? 0;
    }

    public Task<bool> RenameInstrument(string instrumentId, string newName)
    {
        // Matches by Id against a fresh Instruments snapshot; an unknown id gives false without
        // saving anything.
        var instrument = Instruments.FirstOrDefault(i => i.Id == instrumentId);
        if (instrument == null)
            return Task.FromResult(false);
        var result = InstrumentNameHelper.SaveInstrumentName(instrument.SerialNumber, instrument.InstrumentType, newName);

        if (result)
        {
            // A successful rename is announced through ConnectionChanged so listeners can reload
            // the instrument's name.
            ConnectionChanged?.Invoke(this, new InstrumentEventArgs { Instrument = instrument, InstrumentDriver = this });
            return Task.FromResult(true);
        }

        return Task.FromResult(false);
    }

    public IWorklist? GetWorklist()
    {
        lock (lockObject)
        {
            if (ActiveInstrument == null)
                return default;
            // An instrument's Id is matched against the connection's port name, the same key used
            // by SetWorklist and SyncWorkList.
            var instrument = _connections.SingleOrDefault(c => c.PortSettings.PortName == ActiveInstrument.Id);
            if (instrument == null)
                return null;
            try
            {
                // Connect is called before each worklist operation so that the following DriverAMX
                // calls act on this connection.
                _driverAmx.Connect(instrument);
                // ToInternal turns the device worklist into the manager's Worklist type; any
                // failure is logged and gives null.
                return _driverAmx.GetWorklist().ToInternal();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, ex);
                return null;
            }
        }
    }

    public bool SetWorklist(IWorklist worklist, bool cleanBeforeTransfer = true)
    {
        lock (lockObject)
        {
            if (ActiveInstrument == null)
                return false;
            var instrument = _connections.SingleOrDefault(c => c.PortSettings.PortName == ActiveInstrument.Id);
            if (instrument == null)
                return false;
            try
            {
                _driverAmx.Connect(instrument);
                // The parameterless SetWorklist runs only when cleanBeforeTransfer is true, which
                // is the default, and it runs before any item is created.
                if (cleanBeforeTransfer)
                    _driverAmx.SetWorklist();
                //Temporary place for converting Fields into labels.
                _driverAmx.SetWorklistItemLabelsSetting("Car make", "Color code");
                foreach (var item in worklist.WorklistRecords)
                    //Temporary because SW DATA in worklist wants colorcode in Description and Vehicle in Item fields
                    _driverAmx.CreateWorklistItem(item.Name, item.Carmake, item.ColorCode);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, ex);
                return false;
            }
        }
    }

    /// <summary>
    /// Unlike GetWorklist and SetWorklist, it takes the id explicitly, throws when no connection
    /// matches and lets device exceptions reach the caller.
    /// </summary>
    public IWorklist SyncWorkList(string instrumentId, IWorklist addWorkList)
    {
        lock (lockObject)
        {
            var instrument = _connections.SingleOrDefault(c => c.PortSettings.PortName == instrumentId);

            if (instrument == null)
                throw new Exception("Could not find active connection");
            _driverAmx.Connect(instrument);
            var instrumentWorkList = _driverAmx.GetWorklist();
            // Items that already have a measurement are picked for deletion; items without one
            // stay.
            var deleteList = instrumentWorkList.Where(x => x.HasMeasurement == true);

            //Temporary place for converting Fields into labels.
            _driverAmx.SetWorklistItemLabelsSetting("Car make", "Color code");

            foreach (var item in addWorkList.WorklistRecords)
                //Temporary because SW DATA in worklist wants colorcode in Description and Vehicle in Item fields
                _driverAmx.CreateWorklistItem(item.Name, item.Carmake, item.ColorCode);

            //must be done after new worklist items added 
            foreach (var item in deleteList)
                _driverAmx.DeleteWorklistItem(item.Id);

            // Returns the worklist as it was read before the items were added and deleted.
            return instrumentWorkList.ToInternal();
        }
    }

    public void SetActiveInstrument(string instrumentId)
    {
        // PortIdentifier is stored even when no instrument matches; ActiveInstrument then becomes
        // null and the worklist calls return null or false.
        PortIdentifier = instrumentId;
        ActiveInstrument = Instruments.FirstOrDefault(x => x.Id == instrumentId);
    }

    public bool SetSynchronizeWorklistState(SyncState syncState)
    {
        // Always reports success and changes nothing.
        return true;
    }

    public void Usb_DeviceAdded(string identifier = null)
    {
    }

    public void Usb_DeviceRemoved()
    {
    }

    private void InvokeConnectionChanged(ConnectionChangedEventArgs e)
    {
        // Only the instrument is passed on; whether it was added or removed is not copied into
        // InstrumentEventArgs, so listeners read IsConnected instead.
        ConnectionChanged?.Invoke(
            this,
            new InstrumentEventArgs { Instrument = e.Instrument, InstrumentDriver = this });
    }

    private void Dispose(bool disposing)
    {
        // The finalizer path does nothing; handlers and DriverAMX are released only through
        // Dispose().
        if (!disposing) return;
        lock (lockObject)
        {
            _connections.Clear();

            if (_driverAmx != null)
            {
                _driverAmx.CommandExecutionStarted -= DriverAmxOnCommandExecutionStarted;
                _driverAmx.CommandExecutionFinished -= DriverAmxOnCommandExecutionFinished;
                _driverAmx.CommandExecutionFailed -= DriverAmxOnCommandExecutionFailed;
                _driverAmx.ConnectionChanged -= PortChanged;
                _driverAmx.Dispose();
            }
        }
    }

    public void Dispose()
    {
        Dispose(true);
        // Dispose(true) has already done all the cleanup, so the finalizer is not needed.
        GC.SuppressFinalize(this);
    }

    ~AutomatchicXDriver()
    {
        Dispose(false);
    }
}
