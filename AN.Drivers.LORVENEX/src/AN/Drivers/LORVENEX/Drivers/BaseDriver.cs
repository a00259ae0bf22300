/*
 * Base class for instrument drivers. It keeps a cached list of instruments from the native wrapper
 * that every driver instance shares, narrows it per driver by catalog number, tracks one current
 * connection, and raises events as commands start, fail and finish. Derived drivers scan first,
 * then connect. Each command is wrapped in InvokeCommandExecutionStarted, followed by either the
 * Finished or the Failed call, which read and clear the stored active command. Disposal clears the
 * current connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AN.Drivers.LORVENEX.Enums;

using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Interfaces;

namespace AN.Drivers.LORVENEX.Drivers
{
    public abstract class BaseDriver : IBaseDriver, IDisposable
    {
        /// <summary>
        /// Static, so one lock is shared by all drivers and guards the rebuild of the static
        /// instrument list.
        /// </summary>
        private static readonly Object SyncObject = new Object();

        public string NativeDriver => "bykusbcom.dll";

        public Version NativeVersion => NativeMethods.DriverVersion;

        /// <summary>
        /// Shared by every driver instance and null until the first scan.
        /// </summary>
        protected static List<BYKConnection> AllConnections { get; set; }

        protected List<BYKConnection> AvailableConnections { get; set; }

        // This method filters out instruments by catalog number (i.e. only instruments of certain types will be retrieved).
        protected IEnumerable<BYKConnection> ScanInstruments(int[] supportedCatalogNumbers, bool reScan)
        {
            // Native enumeration runs only when asked or when nothing is cached. For example, with
            // a cached 6330 and a 4563 and supportedCatalogNumbers {6330}, the call returns just
            // the 6330 without touching native code.
            if (reScan || AllConnections == null)
            {
                lock (SyncObject)
                {
                    AvailableConnections = new List<BYKConnection>();
                    AllConnections = new List<BYKConnection>(NativeWrapper.ListInstruments());
                }
            }
            // The filtered list is rebuilt on every call and is not covered by the lock.
            AvailableConnections = new List<BYKConnection>();
            foreach (var connection in AllConnections.Where(c => supportedCatalogNumbers.Contains(c.CatalogNumber)))
                AvailableConnections.Add(connection);
            return AvailableConnections;
        }

        // Searches by Serial Number.
        public BYKConnection GetInstrumentBySerialNumber(int serialNumber)
        {
            // Returns null when no scan has run yet or when no instrument has that serial number.
            return AvailableConnections?.FirstOrDefault(connection => connection.SerialNumber == serialNumber);
        }

        public BYKConnection CurrentConnection
        {
            get
            {
                // Throws instead of returning null, so event raising and other callers fail fast
                // without a connection.
                if (_currentConnection == null)
                    throw new BYKConnectionException("No instrument was connected, use Connect() command to initialize instrument.");

                return _currentConnection;
            }
        }

        public void Connect(BYKConnection connection)
        {
            _currentConnection = connection;
            // Catalog numbers 6330, 4563 and 4564 skip the mode check, and all others go to the
            // derived IsValidOperationMode. The connection is stored before the check, so it stays
            // current even when the check throws.
            if (connection.CatalogNumber != 6330 && connection.CatalogNumber != 4563 && connection.CatalogNumber != 4564)
                if (!IsValidOperationMode(connection))
                    throw new BYKConnectionException("Invalid operation mode.");
        }

        public bool Connect(BYKConnection connection, ref int instrumentHandle)
        {
            _currentConnection = connection;
            // The connection becomes current even if Open returns false.
            return NativeWrapper.Instance.Open(connection, ref instrumentHandle);
        }

        public void Disconnect()
        {
            _currentConnection = null;
        }

        public bool IsConnected()
        {
            return _currentConnection != null;
        }

        public event InstrumentConnectionHandler CommandExecutionStarted;
        public event InstrumentConnectionHandler CommandExecutionFailed;
        public event InstrumentConnectionHandler CommandExecutionFinished;

        protected void InvokeCommandExecutionStarted(DriverCommand commandBeingExecuted)
        {
            _activeCommand = commandBeingExecuted;
            if (CommandExecutionStarted != null)
                CommandExecutionStarted.Invoke(new EventArgs.CommandExecutionEventArgs(CurrentConnection, _activeCommand.ToString(), null));
        }

        /// <summary>
        /// Must follow InvokeCommandExecutionStarted. With no subscriber, the exception is rethrown
        /// to the caller instead of being reported.
        /// </summary>
        protected void InvokeCommandExecutionFailed(Exception exception)
        {
            var commandName = _activeCommand.ToString();
            _activeCommand = null;
            if (CommandExecutionFailed != null)
                CommandExecutionFailed.Invoke(new EventArgs.CommandExecutionEventArgs(CurrentConnection, commandName, exception));
            else
                throw exception;
        }

        protected void InvokeCommandExecutionFinished()
        {
            // Clearing the active command marks the end of this command's lifecycle.
            var commandName = _activeCommand.ToString();
            _activeCommand = null;

            CommandExecutionFinished?.Invoke(new EventArgs.CommandExecutionEventArgs(CurrentConnection, commandName, null));
        }

        private BYKConnection _currentConnection;

        private DriverCommand? _activeCommand;

        protected abstract bool IsValidOperationMode(BYKConnection connection);

        ~BaseDriver()
        {
            Dispose(false);
        }

        /// <summary>
        /// The finalizer and Dispose() both arrive here, and the cleanup is the same for either
        /// value of disposing.
        /// </summary>
        public void Dispose(bool disposing)
        {
            // Disconnect the instrument if one is connected.
            if (IsConnected())
                Disconnect();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
