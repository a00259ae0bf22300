/*
 * Drives a serial scale. Connect, tare, set-weight and disconnect requests are carried out by one
 * background loop that owns the RENNEDORConnector; tare, set-weight and disconnect reach it as
 * queued ScaleCommand objects. On each pass the loop checks the scale for a pressed key. It then
 * runs one queued command or reads the weight, which is raised through WeightReceived with repeats
 * throttled. Each command call resets its manual-reset wait handle, enqueues its work and waits a
 * bounded time for the loop to set that handle. An exception in the loop raises Disconnected and
 * ends the loop.
 */
using AN.MM.Scale.Shared;
using AN.MM.Scale.Shared.EventArgs;
using AN.MM.Scale.Shared.Model;
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using AN.InstrumentManager.Common;
using AN.InstrumentManager.Common.Enums;

namespace RENNEDOR.V7500.Driver
{
    public class RENNEDOR7500Scale : IScalePlugin, IDisposable
    {
        #region Private fields

        /// <summary>
        /// Port name given to every connector the loop creates; null when the parameterless
        /// constructor is used.
        /// </summary>
        private readonly string _serialPort;
        /// <summary>
        /// Last weight raised through WeightReceived; together with _ticksLastWeightSend it lets
        /// OnWeightReceived hold back repeats.
        /// </summary>
        private double _lastWeight = 0;
        /// <summary>
        /// Keeps the outer loop of RunCommunicationLoop opening new connectors; the Connect methods
        /// set it and the loop clears it on a Disconnect command.
        /// </summary>
        private bool _shouldReconnect = false;
        protected AN.MM.Scale.Shared.Model.ScaleInfo ScaleInfo;
        /// <summary>
        /// Written only by the loop thread: on open, on a Disconnect command and on failure;
        /// Connected and the inner loop read it.
        /// </summary>
        protected bool connected;

        /// <summary>
        /// All four handles are manual-reset: a caller resets one before starting or queuing work,
        /// and the loop sets it when the work is done, so a signal left from an earlier call cannot
        /// release a new wait.
        /// </summary>
        protected readonly EventWaitHandle ConnectWaitHandle;
        protected readonly EventWaitHandle SetWeightWaitHandle;
        protected readonly EventWaitHandle TareWaitHandle;
        protected readonly EventWaitHandle DisconnectWaitHandle;
        /// <summary>
        /// Carries commands from caller threads to the loop thread; only the loop touches the
        /// connector, and it takes at most one command per pass.
        /// </summary>
        protected readonly ConcurrentQueue<ScaleCommand> Queue;

        #endregion Private fields

        #region IScalePlugin implementation

        public event EventHandler Disconnected;

        public event EventHandler<WeightReceivedEventArgs> WeightReceived;

        public event EventHandler<ButtonPressedEventArgs> ButtonPressed;

        public AN.MM.Scale.Shared.Model.ScaleInfo Info => ScaleInfo;

        public virtual bool Connected => connected;

        #endregion IScalePlugin implementation

        #region IScaleDevice ctrs

        public RENNEDOR7500Scale()
        {
            Queue = new ConcurrentQueue<ScaleCommand>();
            ConnectWaitHandle = new EventWaitHandle(initialState: false, mode: EventResetMode.ManualReset);
            DisconnectWaitHandle = new EventWaitHandle(initialState: false, mode: EventResetMode.ManualReset);
            SetWeightWaitHandle = new EventWaitHandle(initialState: false, mode: EventResetMode.ManualReset);
            TareWaitHandle = new EventWaitHandle(initialState: false, mode: EventResetMode.ManualReset);
        }

        /// <summary>
        /// C# prefers the parameterless overload for a call with no arguments, so such a call
        /// leaves _serialPort null; this constructor runs when a port is passed.
        /// </summary>
        public RENNEDOR7500Scale(string serialPort = "COM3")
            : this()
        {
            _serialPort = serialPort;
        }

        /// <summary>
        /// Uses the serial number and firmware version that RENNEDORConnector.Connect read from the
        /// scale, so it is called only after a successful open.
        /// </summary>
        private ScaleInfo GetScaleInfo(RENNEDORConnector connector)
        {
            return new ScaleInfo
            {
                ConnectionType = "Serial",
                FirmwareVersion = connector.FirmwareVersion,
                Id = "rennedor-7500-scale",
                InstrumentType = InstrumentType.RENNEDOR7500Scale,
                Name = "Sartorius RENNEDOR (serial)",
                SerialNumber = connector.SerialNumber
            };
        }

        #endregion IScaleDevice ctrs

        #region IScalePlugin methods

        public virtual bool Connect(bool throwOnError = false, int timeoutInSeconds = 10)
        {
            try
            {
                // Reset before the loop starts, so only a signal from this loop run can end the
                // wait below.
                ConnectWaitHandle.Reset();
                _shouldReconnect = true;
                Task task = RunCommunicationLoop();
                // The loop sets the handle once the connector has opened, or in its catch block on
                // failure; if neither happens before the timeout, the wait ends but the loop keeps
                // running, so Connected may turn true later.
                ConnectWaitHandle.WaitOne(TimeSpan.FromSeconds(timeoutInSeconds));
                // A task already faulted is rethrown as its AggregateException, which the catch
                // below passes on only when throwOnError is set.
                if (task.IsFaulted)
                    throw task.Exception;

                return Connected;
            }
            catch (Exception)
            {
                if (throwOnError)
                    throw;
                return false;
            }
        }

        /// <summary>
        /// Runs the same steps as Connect on the calling thread, blocking it for up to
        /// timeoutInSeconds, and returns an already completed task.
        /// </summary>
        public Task<bool> ConnectAsync(bool throwOnError = false, int timeoutInSeconds = 10)
        {
            try
            {
                ConnectWaitHandle.Reset();
                _shouldReconnect = true;
                Task task = RunCommunicationLoop();
                ConnectWaitHandle.WaitOne(TimeSpan.FromSeconds(timeoutInSeconds));
                if (task.IsFaulted)
                    throw task.Exception;

                return Task.FromResult(Connected);
            }
            catch (Exception)
            {
                if (throwOnError)
                    throw;

                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// The loop handles the command only at the queue step of a pass, after the key check; it
        /// then clears connected and _shouldReconnect, so both loops end and the using block
        /// disposes the connector. Disconnected is not raised on this path.
        /// </summary>
        public virtual void Disconnect()
        {
            DisconnectWaitHandle.Reset();
            Queue.Enqueue(new ScaleCommand(CommandType.Disconnect));
            // Waits at most one second; the method does not report whether the loop answered.
            DisconnectWaitHandle.WaitOne(TimeSpan.FromSeconds(1));
            Thread.Sleep(1000); // Needed to preven thread lock on closing
        }

        public async Task DisconnectAsync()
        {
            DisconnectWaitHandle.Reset();
            Queue.Enqueue(new ScaleCommand(CommandType.Disconnect));
            DisconnectWaitHandle.WaitOne(TimeSpan.FromSeconds(1));
            await Task.Delay(1000);
        }

        public virtual void SetWeight(double value)
        {
            SetWeightAsync(value).Wait();
        }

        /// <summary>
        /// Reconnects first when no connection is up and throws if that fails. Returns once the
        /// loop has applied the target or after one second, whichever comes first; no error is
        /// raised on the timeout.
        /// </summary>
        public async Task SetWeightAsync(double value)
        {
            if (!Connected)
            {
                bool connected = await ConnectAsync(false, 10);
                if (!connected)
                    throw new Exception("Cannot perform a SetWeight if there is no connection established first.");
            }
            SetWeightWaitHandle.Reset();
            Queue.Enqueue(new ScaleCommand(CommandType.SetWeight) { Value = value });
            SetWeightWaitHandle.WaitOne(TimeSpan.FromSeconds(1));
        }

        public virtual void Tare()
        {
            TareAsync().Wait();
        }

        /// <summary>
        /// Same pattern as SetWeightAsync, but it uses the blocking Connect with its ten second
        /// default and runs fully on the calling thread before returning a completed task.
        /// </summary>
        public Task TareAsync()
        {
            if (!Connected)
            {
                bool connected = Connect();
                if (!connected)
                    throw new Exception("Cannot perform a SetWeight if there is no connection established first.");
            }
            TareWaitHandle.Reset();
            Queue.Enqueue(new ScaleCommand(CommandType.Tare));
            TareWaitHandle.WaitOne(TimeSpan.FromSeconds(1));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Raises WeightReceived when the weight differs from the last one raised or more than 1000
        /// ms have passed since then. Example: 12.5 and then 12.5 again 300 ms later raises once; a
        /// third 12.5 arriving 1200 ms after the first raises again.
        /// </summary>
        public virtual void OnWeightReceived(double weight)
        {
            if (_lastWeight != weight || DateTime.Now.Ticks - _ticksLastWeightSend > TimeSpan.FromMilliseconds(1000).Ticks)
            {
                _lastWeight = weight;
                _ticksLastWeightSend = DateTime.Now.Ticks;
                WeightReceived?.Invoke(this, new WeightReceivedEventArgs(weight));
            }
        }

        public virtual void OnDisconnected()
        {
            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        #endregion IScalePlugin methods

        #region Private methods

        /// <summary>
        /// Starts at construction time, so a first reading of 0, equal to the initial _lastWeight,
        /// is held back until a second has passed.
        /// </summary>
        private long _ticksLastWeightSend = DateTime.Now.Ticks;

        /// <summary>
        /// Starts the loop with Task.Factory.StartNew and returns the task without waiting. Each
        /// outer pass opens a new connector and runs the inner loop until connected goes false; the
        /// outer loop then sleeps 50 ms and repeats while _shouldReconnect is set.
        /// </summary>
        protected Task RunCommunicationLoop()
        {
            return Task.Factory.StartNew(() =>
            {
                // Scales return data in Invariant format, but scale's thread might not have it set
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

                while (_shouldReconnect)
                {
                    try
                    {
                        using (RENNEDORConnector connector = new RENNEDORConnector(_serialPort))
                        {
                            // connector.Connect returns true or throws, so connected becomes true
                            // and the connect wait is released only after the scale has answered
                            // the setup commands in RENNEDORConnector.Connect.
                            connected = connector.Connect();
                            _shouldReconnect = connected;
                            ScaleInfo = GetScaleInfo(connector);
                            ConnectWaitHandle.Set();

                            while (Connected)
                            {
                                // The key check runs first on every pass. When MEM is read, the
                                // pass ends after raising ButtonPressed, so queued commands and
                                // the weight read wait for the next pass. Errors while checking
                                // come back as NoKeyPress, not as exceptions.
                                if (connector.GetLastButtonPressed() == RENNEDORConnector.KeyPresses.MEM)
                                {
                                    ButtonPressed?.Invoke(this, new ButtonPressedEventArgs(ScaleButton.Confirm));
                                    continue;
                                }

                                if (!Queue.TryDequeue(out ScaleCommand scaleCommand))
                                {
                                    // The weight is read only on passes that find the queue empty.
                                    string strWeight = connector.ReadWeight();
                                    if (!string.IsNullOrEmpty(strWeight))
                                    {
                                        // Strips spaces and the gram unit before parsing, e.g. "
                                        // 12.3 g" becomes "12.3" and parses to 12.3. If parsing
                                        // fails, TryParse leaves weight at 0 and that 0 is still
                                        // passed on.
                                        strWeight = strWeight.Replace(" ", string.Empty);
                                        strWeight = strWeight.Replace("g", string.Empty);
                                        double.TryParse(strWeight, NumberStyles.Float, CultureInfo.InvariantCulture, out double weight);
                                        OnWeightReceived(weight);
                                    }
                                }
                                else
                                {
                                    switch (scaleCommand.CommandType)
                                    {
                                        case CommandType.SetWeight:
                                            // "F" formats with two decimals under the invariant
                                            // culture set above, e.g. 5 becomes "5.00", which
                                            // SetTargetWeight parses back on this same thread.
                                            connector.SetTargetWeight(scaleCommand.Value.ToString("F"));
                                            SetWeightWaitHandle.Set();
                                            break;
                                        case CommandType.Tare:
                                            connector.Tare();
                                            TareWaitHandle.Set();
                                            break;
                                        case CommandType.Disconnect:
                                            // Clearing both flags ends the inner and outer loops;
                                            // the handle is set before the connector is disposed
                                            // when the using block is left.
                                            connected = false;
                                            _shouldReconnect = false;
                                            DisconnectWaitHandle.Set();
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Releases a Connect that is still waiting and raises Disconnected only if
                        // a connection had been up, then rethrows. The rethrow faults the task and
                        // ends the loop, so no new attempt is made until Connect is called again.
                        ConnectWaitHandle.Set();
                        if (connected)
                        {
                            connected = false;
                            OnDisconnected();
                        }
                        throw;
                    }
                    Thread.Sleep(50);
                }
            });
        }

        #endregion

        #region IDispose interface

        /// <summary>
        /// Disconnects only while connected, which takes up to about two seconds through
        /// Disconnect's wait and sleep; the disposing flag is not used.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (Connected)
                Disconnect();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDispose interface
    }
}
