// Stand-in for the AMV instrument SDK, which can't be had here: a simulated instrument that
// runs in-process. This file: the SDK's entry point. It finds the SimulatedInstrument
// connections it may reach (USB, and WiFi when network discovery is on), raises
// ConnectionChanged for each that appears or goes away, passes the instruments' synchronize
// requests on, and runs every call on the connection last connected.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ColorResearch.Drivers.AutomatchicVision.Enums;
using ColorResearch.Drivers.AutomatchicVision.Exceptions;

namespace ColorResearch.Drivers.AutomatchicVision
{
    public class AutomatchicVision : IDisposable
    {
        private readonly bool _includeUsb;
        private readonly bool _includeNetwork;
        private readonly object _scanLock = new object();
        private readonly object _stateLock = new object();
        private readonly Dictionary<string, AutomatchicVisionConnection> _connections = new Dictionary<string, AutomatchicVisionConnection>();
        private EventHandler<ConnectionChangedEventArgs> _connectionChanged;
        private AutomatchicVisionConnection _connected;
        private bool _disposed;

        /// <summary>
        /// Finds instruments on USB only.
        /// </summary>
        public AutomatchicVision() : this(ConnectionType.Usb, null, true, false)
        {
        }

        /// <summary>
        /// With connectionType Broadcast (Wifi) and includeNetwork, also finds instruments on the
        /// network by broadcasting to broadcastAddress; includeUsb adds those on USB.
        /// </summary>
        public AutomatchicVision(ConnectionType connectionType, byte[] broadcastAddress, bool includeUsb, bool includeNetwork)
        {
            _includeUsb = includeUsb;
            _includeNetwork = includeNetwork && connectionType == ConnectionType.Wifi && broadcastAddress != null;
            SimulatedInstrument.Changed += OnInstrumentsChanged;
            SimulatedInstrument.SynchronizeRequested += OnSynchronizeRequested;
        }

        /// <summary>
        /// Discovery starts with the first subscriber, so it hears of every connection.
        /// </summary>
        public event EventHandler<ConnectionChangedEventArgs> ConnectionChanged
        {
            add
            {
                lock (_stateLock) _connectionChanged += value;
                OnInstrumentsChanged();
            }
            remove
            {
                lock (_stateLock) _connectionChanged -= value;
            }
        }

        public event EventHandler<SynchronizeEventArgs> Synchronize;

        public event EventHandler DriverDisposing;

        public IEnumerable<AutomatchicVisionConnection> GetInstruments(bool rescan)
        {
            if (rescan)
            {
                Scan(true);
            }

            lock (_stateLock) return _connections.Values.ToList();
        }

        public void Connect(AutomatchicVisionConnection connection)
        {
            lock (_stateLock)
            {
                if (connection == null || !_connections.ContainsKey(connection.Id) || !connection.Instrument.IsReachable(connection.ConnectionType))
                {
                    throw new AutomatchicVisionConnectionLostException("Instrument " + connection?.Id + " is not connected");
                }

                _connected = _connections[connection.Id];
            }
        }

        public SystemStateInfo GetSystemState(AutomatchicVisionConnection connection)
        {
            if (!connection.Instrument.IsReachable(connection.ConnectionType))
            {
                throw new AutomatchicVisionConnectionLostException("Instrument " + connection.Id + " is not connected");
            }

            return new SystemStateInfo { SystemSubstate = connection.Instrument.SystemSubstate };
        }

        public bool WifiGetIsConfigured()
        {
            return Current().Instrument.WifiConfigured;
        }

        public WiFiEnabledInfo WiFiEnable(EnumCountries country, bool force)
        {
            var connection = Current();
            if (connection.ConnectionType != ConnectionType.Usb)
            {
                return new WiFiEnabledInfo { Result = "ERROR", Reason = "WiFi can only be set up over USB" };
            }

            return connection.Instrument.EnableWifi(country, force);
        }

        public AutomatchicVisionWorklist TransferWorklistFromDevice(bool onlyMeasured)
        {
            return Current().Instrument.ReadWorklist(onlyMeasured);
        }

        public bool TransferWorklistToDevice(AutomatchicVisionWorklist worklist, bool cleanBeforeTransfer)
        {
            Current().Instrument.WriteWorklist(worklist, cleanBeforeTransfer);
            return true;
        }

        public bool SetWorklistTransferState(EnumWorklistTransferState state)
        {
            Current().Instrument.SetWorklistTransferState(state);
            return true;
        }

        public void SetDateTime(DateTime dateTime)
        {
            Current().Instrument.SetClock(dateTime);
        }

        public bool SetSwitchOffTime(int seconds)
        {
            return Current().Instrument.SetSwitchOffTime(seconds);
        }

        public int GetSwitchOffTime()
        {
            return Current().Instrument.SwitchOffTime;
        }

        public void Dispose()
        {
            lock (_stateLock)
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                _connections.Clear();
                _connected = null;
            }

            SimulatedInstrument.Changed -= OnInstrumentsChanged;
            SimulatedInstrument.SynchronizeRequested -= OnSynchronizeRequested;
            DriverDisposing?.Invoke(this, EventArgs.Empty);
        }

        private AutomatchicVisionConnection Current()
        {
            lock (_stateLock)
            {
                if (_connected == null || !_connections.ContainsKey(_connected.Id) || !_connected.Instrument.IsReachable(_connected.ConnectionType))
                {
                    throw new AutomatchicVisionConnectionLostException("No instrument connected");
                }

                return _connected;
            }
        }

        private void OnInstrumentsChanged()
        {
            Task.Run(() => Scan(false));
        }

        /// <summary>
        /// Compares the reachable connections with the known ones and raises ConnectionChanged
        /// for each difference, one scan at a time and outside the state lock.
        /// </summary>
        private void Scan(bool evenWithoutSubscribers)
        {
            lock (_scanLock)
            {
                var changes = new List<ConnectionChangedEventArgs>();
                EventHandler<ConnectionChangedEventArgs> handler;
                lock (_stateLock)
                {
                    handler = _connectionChanged;
                    if (_disposed || (handler == null && !evenWithoutSubscribers))
                    {
                        return;
                    }

                    var reachable = SimulatedInstrument.Instruments
                        .SelectMany(i => new[] { ConnectionType.Usb, ConnectionType.Wifi }
                            .Where(t => (t == ConnectionType.Usb ? _includeUsb : _includeNetwork) && i.IsReachable(t))
                            .Select(t => new AutomatchicVisionConnection(i, t)))
                        .ToList();

                    foreach (var gone in _connections.Values.Where(k => !reachable.Any(r => r.Id == k.Id && r.Instrument == k.Instrument)).ToList())
                    {
                        _connections.Remove(gone.Id);
                        changes.Add(new ConnectionChangedEventArgs(gone, false, null));
                    }

                    foreach (var added in reachable.Where(r => !_connections.ContainsKey(r.Id)))
                    {
                        _connections.Add(added.Id, added);
                        changes.Add(new ConnectionChangedEventArgs(added, true, new SystemStateInfo { SystemSubstate = added.Instrument.SystemSubstate }));
                    }
                }

                foreach (var change in changes)
                {
                    handler?.Invoke(this, change);
                }
            }
        }

        /// <summary>
        /// Passed on under the connection in use when it leads to that instrument, else under
        /// its first known connection (USB before WiFi).
        /// </summary>
        private void OnSynchronizeRequested(SimulatedInstrument instrument)
        {
            AutomatchicVisionConnection connection;
            lock (_stateLock)
            {
                connection = _connected != null && _connected.Instrument == instrument
                    ? _connected
                    : _connections.Values.Where(c => c.Instrument == instrument).OrderBy(c => c.ConnectionType).FirstOrDefault();
            }

            if (connection != null)
            {
                Synchronize?.Invoke(this, new SynchronizeEventArgs(connection));
            }
        }
    }
}
