/*
 * Turns Windows WMI device-change notifications into a static PortsChanged event. A single lazily
 * created instance builds two watchers in its constructor: one for arrivals (EventType 2) and one
 * for removals (EventType 3). Each batch is forwarded as Insertion or Removal. StartService and
 * StopService start and stop both watchers under the same lock used for creation. Dispose stops
 * the watchers and releases them.
 */
using System;
using System.Diagnostics;
using System.Management;
using AN.Drivers.Variable.Exceptions;

namespace AN.Drivers.Variable.Driver
{
    internal class SerialPortMonitorService : IDisposable
    {
        #region Singleton

        private static readonly object LockObject = new object();
        private static ManagementEventWatcher _arrival;
        private static ManagementEventWatcher _removal;
        private static SerialPortMonitorService _serialPortMonitorService;

        /// <summary>
        /// The lock ensures only one instance is built across threads, and the first access runs
        /// the watcher registration.
        /// </summary>
        public static SerialPortMonitorService Instance
        {
            get
            {
                lock (LockObject)
                    return _serialPortMonitorService ?? (_serialPortMonitorService = new SerialPortMonitorService());
            }
        }

        private SerialPortMonitorService()
        {
            RegisterDeviceChanges();
        }

        #endregion

        private bool IsServiceRegistered { get; set; }

        private bool IsServiceRunning { get; set; }

        /// <summary>
        /// Static, so subscribers attach without an instance. It only fires once StartService has
        /// started the watchers.
        /// </summary>
        public static event EventHandler<PortsChangedEventArgs> PortsChanged;

        #region Public Methods

        public void StartService()
        {
            lock (LockObject)
            {
                // Repeated starts are no-ops and return before the registration check.
                if (IsServiceRunning)
                    return;

                // The flag stays false only after a ManagementException during construction. The
                // cached instance then throws on every start.
                if (!IsServiceRegistered)
                    throw new VariableException("Device registration failed");

                // The null-conditional calls cover watchers that were never created on the Mono
                // path or were cleared by Dispose.
                _arrival?.Start();
                _removal?.Start();

                IsServiceRunning = true;
            }
        }

        public void StopService()
        {
            lock (LockObject)
            {
                if (!IsServiceRunning)
                    return;

                _arrival?.Stop();
                _removal?.Stop();

                IsServiceRunning = false;
            }
        }

        #endregion

        #region Event Handlers

        private void Arrival_Stopped(object sender, StoppedEventArgs e)
        {
            Trace.TraceInformation($"Arrival monitoring stopped with status: {e.Status}");
        }

        private void Removal_Stopped(object sender, StoppedEventArgs e)
        {
            Trace.TraceInformation($"Removal monitoring stopped with status: {e.Status}");
        }

        #endregion

        #region Private Methods

        private void RegisterDeviceChanges()
        {
            // Runs once per instance, from the private constructor.
            if (IsServiceRegistered) return;

            try
            {
                // GROUP WITHIN 1 merges events raised within one second, so a burst of device
                // changes yields a single notification.
                _arrival = new ManagementEventWatcher(
                    new WqlEventQuery(@"SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2 GROUP WITHIN 1"));
                // The WMI event arguments are dropped; subscribers learn only the direction of the
                // change.
                _arrival.EventArrived += (o, args) => RaisePortsChangedEvent(o, EventType.Insertion);
                _arrival.Stopped += Arrival_Stopped;
                _removal = new ManagementEventWatcher(
                    new WqlEventQuery(@"SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 3 GROUP WITHIN 1"));
                _removal.EventArrived += (o, args) => RaisePortsChangedEvent(o, EventType.Removal);
                _removal.Stopped += Removal_Stopped;

                // Set only after both watchers exist, so a failure on either leaves the service
                // unregistered.
                IsServiceRegistered = true;
            }
            catch (ManagementException e)
            {
                Trace.TraceError(e.Message);
            }
            catch (NotImplementedException e)
            {
                // Mono has no WMI events: the service runs without device notifications.
                Trace.TraceWarning(e.Message);
                IsServiceRegistered = true;
            }
        }

        private static void RaisePortsChangedEvent(object sender, EventType eventType)
        {
            try
            {
                // Catching here keeps a throwing subscriber from propagating into the watcher's
                // callback; the failure is only traced.
                PortsChanged?.Invoke(sender, new PortsChangedEventArgs(eventType));
            }
            catch (Exception e)
            {
                Trace.TraceError("Raise ports changed event failed: " + e.Message);
            }
        }

        #endregion

        #region Dispose Pattern

        /// <summary>
        ///     Manage Dispose
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            // Stops the watchers before they are disposed.
            StopService();

            if (_arrival != null)
            {
                _arrival.Dispose();
                // Nulling the fields makes any later Start or Stop skip them.
                _arrival = null;
            }

            if (_removal != null)
            {
                _removal.Dispose();
                _removal = null;
            }
        }


        /// <summary>
        ///     Finalizer
        /// </summary>
        ~SerialPortMonitorService()
        {
            // With disposing false, Dispose returns immediately, so the finalizer releases
            // nothing.
            Dispose(false);
        }

        /// <summary>
        ///     Implement IDisposable Pattern
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
