/*
 * Wraps a scale driver object behind the mix-instrument interfaces. Initialize connects once to
 * read ScaleInfo and then disconnects; the identity getters throw until that read has succeeded.
 * StartMix and ResumeMix reconnect, subscribe to the driver's events, build a MixRegistration from
 * the log, tare, and send the remaining target weight. The later layer and toner calls reuse that
 * registration, so they need one of those two calls first. Weight readings from the driver are
 * forwarded to subscribers and fed into the registration to produce a MixStatus, under the same
 * lock the mix calls use.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.EventArgs;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Helpers;
using AN.MM.Mix.Process;
using AN.MM.Scale.Shared.EventArgs;
using AN.MM.Scale.Shared.Model;
using RENNEDOR.V7500.Driver;

namespace AN.InstrumentManager.UI.Instruments
{
    /// <summary>
    /// Adapts a RENNEDOR V7500 scale to the mix instrument contracts. Mix operations and scale events
    /// are serialized through _syncLock, and identity properties require a successful Initialize.
    /// </summary>
    public class PMAV7500Instrument : IMixInstrumentV2, IMixInstrumentBase, IInstrument, IMixInstrument, IDisposable
    {
        /// <summary>
        /// Mix calls take this lock with a blocking lock statement, but the event handlers use
        /// TryEnter with no timeout. A scale event that arrives while a mix call holds the lock is
        /// therefore dropped, not queued. Monitor is reentrant, so a subscriber that calls a mix
        /// method on the handler's own thread still gets in.
        /// </summary>
        private readonly object _syncLock = new object();

        /// <summary>
        /// Last weight forwarded through WeightReceived. It starts at 0, so a first reading within
        /// 0.001 of zero is not forwarded.
        /// </summary>
        private double _lastInvokedWeight;

        public event EventHandler<GenericEventArgs<MixStatus>> WeightStatusReceived;
        public event EventHandler<GenericEventArgs<double>> WeightReceived;
        public event EventHandler<GenericEventArgs<MixActions>> ScaleActionReceived;

        /// <summary>
        /// Set only in Scale_WeightReceived, and only when a registration exists and
        /// WeightStatusReceived has a subscriber.
        /// </summary>
        public MixStatus CurrentStatus { get; private set; }

        protected RENNEDOR7500Scale Scale { get; set; }

        private ScaleInfo ScaleInfo { get; set; }

        private MixRegistration MixRegistration { get; set; }

        public string ToShortString(bool isActive)
        {
            if (ScaleInfo == null)
            {
                throw new RENNEDORException("Instrument plugin not properly initialized");
            }

            // Inactive gives the bare Id, or an empty string if Id is null. Active gives the
            // Active translation followed by Id and ConnectionType, separated as shown.
            return !isActive ? this.Id ?? string.Empty : $"{TranslationHelper.Active}: {this.Id}, {ConnectionType}";
        }
        
        public string ToConnectedString()
        {
            if (ScaleInfo == null)
            {
                throw new RENNEDORException("Instrument plugin not properly initialized");
            }

            string format = IsConnected ? TranslationHelper.InstrumentConnected : TranslationHelper.InstrumentDisconnected;
            // The translated format receives the instrument type as argument {0}, and the serial
            // number is appended in parentheses.
            return string.Format(format, this.InstrumentType) + $" ({this.SerialNumber})";
        }

        public string Id
        {
            get 
            {
                if (ScaleInfo == null)
                {
                    throw new RENNEDORException("Instrument plugin not properly initialized");
                }

                return this.ScaleInfo.Id; 
            }
            // The empty setters on these properties discard assignments, so each value always
            // comes from ScaleInfo.
            set { }
        }

        public string Name
        {
            get 
            {
                if (ScaleInfo == null)
                {
                    throw new RENNEDORException("Instrument plugin not properly initialized");
                }

                return this.ScaleInfo.Name; 
            }
            set { }
        }

        public string SerialNumber
        {
            get 
            {
                if (ScaleInfo == null)
                {
                    throw new RENNEDORException("Instrument plugin not properly initialized");
                }

                return this.ScaleInfo.SerialNumber; 
            }
            set { }
        }

        public string FirmwareVersion
        {
            get 
            {
                if (ScaleInfo == null)
                {
                    throw new RENNEDORException("Instrument plugin not properly initialized");
                }

                string firmwareVersion = string.Empty;
                if (!string.IsNullOrEmpty(ScaleInfo.FirmwareVersion))
                {
                    char[] characters = ScaleInfo.FirmwareVersion.ToCharArray();
                    // Inserts a dot after every odd index except the last character, grouping the
                    // text in pairs. "0102" runs i=1 → "01.", i=3 is last → "01.02". "123" gives
                    // "12.3". A null or empty version gives an empty string.
                    for (int i = 0; i < characters.Length; i++)
                    {
                        firmwareVersion += characters[i];
                        if (i > 0 && i%2 == 1 && i < characters.Length - 1)
                        {
                            firmwareVersion += ".";
                        }
                    }
                }
                return firmwareVersion;
            }
            set { }
        }

        public string ConnectionType
        {
            get
            {
                if (ScaleInfo == null)
                {
                    throw new RENNEDORException("Instrument plugin not properly initialized");
                }

                return this.ScaleInfo.ConnectionType;
            }
            set { }
        }

        public InstrumentType InstrumentType
        {
            get
            {
                if (ScaleInfo == null)
                {
                    throw new RENNEDORException("Instrument plugin not properly initialized");
                }

                return this.ScaleInfo.InstrumentType;
            }
        }

        public bool IsConnected
        {
            // Reports only whether Initialize managed to read ScaleInfo, not the live link;
            // Initialize disconnects right after the read. IsActive follows this value.
            get { return this.ScaleInfo != null; }
            set { }
        }

        public bool IsActive
        {
            get { return IsConnected; }
            set { }
        }

        public string MinimumFirmwareVersion => "0.0";

        public decimal? MaximumWeight => ScaleInfo.MaximumScaleWeight;

        public bool? IsWiFiConfigured { get; set; }

        protected virtual void Dispose(bool disposing)
        {
            // Unsubscribes before disposing so the handlers no longer hang off the driver. Nulling
            // Scale makes a second Dispose do nothing.
            if (disposing && this.Scale != null)
            {
                Disconnect_Scale_Events();
                this.Scale.Dispose();
                this.Scale = null;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Starting and resuming run the same sequence; ResumeMix builds a fresh registration from
        /// the log and resumes it at layerNumber.
        /// </summary>
        public MixLog StartMix(MixLog log, int layerNumber)
        {
            LogHelper.LogInfo("[rennedorV7500Instrument] <StartMix>", "start");
            var resumeMix = this.ResumeMix(log, layerNumber);
            LogHelper.LogInfo("[rennedorV7500Instrument] <StartMix>", "finish");
            
            return resumeMix;
        }

        public MixLog ResumeMix(MixLog log, int layerNumber)
        {
            LogHelper.LogInfo("[rennedorV7500Instrument] <ResumeMix>", "start");

            lock (_syncLock)
            {
                // Drops any existing connection so Connect always starts a new session.
                if (Scale.Connected)
                {
                    Scale.Disconnect();
                }
                Scale.Connect(false, 10);
                Connect_Scale_Events();               

                // Replaces any earlier registration, so registration state not already written
                // into the log is discarded.
                this.MixRegistration = new MixRegistration(log);
                this.MixRegistration.Resume(layerNumber);

                Scale.Tare();
                var mixComponent = MixRegistration.CurrentLayer.GetSelectedMixComponent();
                // Sends only what is still missing. For example, 50 desired with 20 already poured
                // sends 30. The tare just before zeroes the scale for this remaining amount.
                Scale.SetWeight(mixComponent.DesiredAmount - mixComponent.Poured);

                var mixLog = this.MixRegistration.GetMixLog();

                LogHelper.LogInfo("[rennedorV7500Instrument] <ResumeMix>", "finish");

                return mixLog;
            }
        }

        public MixLog CompleteLayer(bool cancelled)
        {
            LogHelper.LogInfo("[rennedorV7500Instrument] <CompleteLayer>", "start");

            lock (_syncLock)
            {
                // Unsubscribing first keeps weight readings from reaching the registration while
                // the layer is being closed. The driver stays connected, and NextLayer subscribes
                // again.
                Disconnect_Scale_Events();
                this.MixRegistration.CompleteLayer(cancelled);               
                var mixLog = this.MixRegistration.GetMixLog();               

                LogHelper.LogInfo("[rennedorV7500Instrument] <CompleteLayer>", "finish");

                return mixLog;
            }
        }

        public MixLayer NextLayer(MixLayer nextLayer)
        {                        
            LogHelper.LogInfo("[rennedorV7500Instrument] <NextLayer>", "start");

            lock (_syncLock)
            {
                // The caller's layer replaces the registration's current layer directly. The scale
                // is then tared and the events resubscribed before the new remaining target is
                // sent.
                this.MixRegistration.CurrentLayer = nextLayer;
                var mixComponent = MixRegistration.CurrentLayer.GetSelectedMixComponent();

                Scale.Tare();
                Connect_Scale_Events();
                Scale.SetWeight(mixComponent.DesiredAmount - mixComponent.Poured);

                LogHelper.LogInfo("[rennedorV7500Instrument] <NextLayer>", "finish");
                return this.MixRegistration.CurrentLayer;
            }
        }

        public MixLayer NextToner()
        {
            LogHelper.LogInfo("[rennedorV7500Instrument] <NextToner>", "start");

            lock (_syncLock)
            {
                var layer = this.MixRegistration.NextToner();
                var component = layer.GetSelectedMixComponent();
                // Unlike NextLayer, there is no tare here; only the target changes, to the
                // remaining amount of the component the registration now selects.
                Scale.SetWeight(component.DesiredAmount - component.Poured);
                LogHelper.LogInfo("[rennedorV7500Instrument] <NextToner>", "finish");

                return layer;
            }
        }

        public MixLayer Skip()
        {
            LogHelper.LogInfo("[rennedorV7500Instrument] <Skip>", "start");

            lock (_syncLock)
            {
                var layer = this.MixRegistration.Skip();
                var component = layer.GetSelectedMixComponent();
                // The same target update as NextToner, applied to whatever component the
                // registration selects after skipping.
                Scale.SetWeight(component.DesiredAmount - component.Poured);

                LogHelper.LogInfo("[rennedorV7500Instrument] <Skip>", "finish");

                return layer;               
            }
        }

        public MixLayer Recalculate()
        {
            LogHelper.LogInfo("[rennedorV7500Instrument] <Recalculate>", "start");

            lock (_syncLock)
            {
                var layer = this.MixRegistration.Recalculate();
                var component = layer.GetSelectedMixComponent();
                // Sends the remaining amount of the component selected after recalculation, again
                // without a tare.
                Scale.SetWeight(component.DesiredAmount - component.Poured);

                LogHelper.LogInfo("[rennedorV7500Instrument] <Recalculate>", "finish");

                return layer;
            }
        }

        public MixLog PauseMix()
        {
            LogHelper.LogInfo("[rennedorV7500Instrument] <PauseMix>", "start");

            lock (_syncLock)
            {
                // The registration is paused before the driver is disconnected and the events
                // removed. The registration itself stays in place.
                this.MixRegistration.Pause();
                this.Scale?.Disconnect();
                this.Disconnect_Scale_Events();
                var mixLog = this.MixRegistration.GetMixLog();

                LogHelper.LogInfo("[rennedorV7500Instrument] <PauseMix>", "finish");

                return mixLog;
            }
        }        

        public MixLog CompleteMix()
        {
            LogHelper.LogInfo("[rennedorV7500Instrument] <CompleteMix>", "start");

            lock (_syncLock)
            {
                // Marks the mix complete, then closes the connection and removes the handlers in
                // the same order as PauseMix.
                this.MixRegistration.CompleteMix();
                this.Scale?.Disconnect();
                this.Disconnect_Scale_Events();
                var mixLog = this.MixRegistration.GetMixLog();

                LogHelper.LogInfo("[rennedorV7500Instrument] <CompleteMix>", "finish");

                return mixLog;
            }
        }

        public MixLayer UpdateBatchIdForActiveToner(string tonerCode, string batchId)
        {
            LogHelper.LogInfo("[rennedorV7500Instrument] <UpdateBatchIdForActiveToner>", "start");

            lock (_syncLock)
            {
                // Reads the current layer under the lock and returns it.
                var component = MixRegistration.CurrentLayer.GetSelectedMixComponent();
                var layer = MixRegistration.CurrentLayer;

                LogHelper.LogInfo("[rennedorV7500Instrument] <UpdateBatchIdForActiveToner>", "finish");

                return layer;
            }
        }                        

        public void Initialize(RENNEDOR7500Scale scale)
        {
            LogHelper.LogInfo("[rennedorV7500Instrument] <Initialize>", "start");
            // Scale is assigned before the try, so later calls have a driver even when this
            // connect fails. On an exception or a false return, ScaleInfo stays null: the identity
            // getters throw and IsConnected is false. Errors are logged, not rethrown.
            this.Scale = scale;
            try
            {
                if (this.Scale.Connect(true, 300))
                {
                    this.ScaleInfo = Scale.Info;
                    // Disconnects after reading the info, so every mix session and ConnectAsync
                    // must open its own connection.
                    this.Scale.Disconnect();
                }
            }
            catch (Exception exception)
            {
                LogHelper.LogError("[rennedorV7500Instrument] <Initialize>", exception, "Scale communication failed.");
            }
            LogHelper.LogInfo("[rennedorV7500Instrument] <Initialize>", "finish");
        }
        
        public async Task ConnectAsync()
        {
            await Scale.DisconnectAsync();
            // Handlers are attached before connecting so the first readings after the connect are
            // not missed.
            Connect_Scale_Events();
            await Scale.ConnectAsync(false, 10);
        }

        public Task DisconnectAsync()
        {
            // Handlers are removed before the disconnect starts, so no reading from the closing
            // session is handled.
            Disconnect_Scale_Events();
            return Scale.DisconnectAsync();
        }

        public Task SetTargetWeightAsync(double value)
        {            
            // Passes the value straight to the driver without taking the lock or consulting the
            // registration.
            return Scale.SetWeightAsync(value);
        }

        protected void Scale_WeightReceived(object sender, WeightReceivedEventArgs e)
        {
            LogHelper.LogInfo("[rennedorV7500Instrument] <Scale_WeightReceived>", "start");

            bool lockTaken = false;
            try
            {
                // TryEnter without a timeout returns at once. When a mix call holds the lock, the
                // whole reading is skipped, including the status update.
                Monitor.TryEnter(_syncLock, ref lockTaken);
                if(lockTaken)
                {                    
                    // Filters jitter. With a last value of 12.3456 and a new one of 12.3460, the
                    // difference is 0.0004, so the reading is not forwarded, though the status
                    // below is still updated. The driver's sender is passed on, not this instance.
                    if (Math.Abs(_lastInvokedWeight - e.Weight) > 0.001)
                    {
                        _lastInvokedWeight = e.Weight;
                        WeightReceived?.Invoke(sender, new GenericEventArgs<double>(e.Weight));
                    }

                    // Without a WeightStatusReceived subscriber, the registration never sees
                    // weights and CurrentStatus keeps its last value.
                    if (this.MixRegistration != null && WeightStatusReceived != null)
                    {
                        CurrentStatus = this.MixRegistration.UpdateToner(e.Weight);
                        WeightStatusReceived?.Invoke(sender, new GenericEventArgs<MixStatus>(CurrentStatus));
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_syncLock);
                }
            }

            LogHelper.LogInfo("[rennedorV7500Instrument] <Scale_WeightReceived>", "finish");
        }

        protected void Scale_ButtonPressed(object sender, ButtonPressedEventArgs e)
        {
            LogHelper.LogInfo("[rennedorV7500Instrument] <Scale_WeightReceived>", "start");

            bool lockTaken = false;
            try
            {
                // Uses the same non-blocking lock as weight readings, so a button press during a
                // mix call is lost.
                Monitor.TryEnter(_syncLock, ref lockTaken);
                if (lockTaken)
                {
                    // Only the Confirm button maps to an action (Next); all other buttons are ignored.
                    if (e.PressedButton == ScaleButton.Confirm)
                    {
                        this.ScaleActionReceived?.Invoke(this, new GenericEventArgs<MixActions>(MixActions.Next));
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_syncLock);
                }
            }

            LogHelper.LogInfo("[rennedorV7500Instrument] <Scale_WeightReceived>", "finish");
        }

        private void Connect_Scale_Events()
        {
            LogHelper.LogInfo("[mettlerInstrument] <Connect_Scale_Events>", "start");

            // Removing before adding keeps exactly one subscription per handler, even though
            // ResumeMix, NextLayer and ConnectAsync each call this.
            this.Scale.WeightReceived -= Scale_WeightReceived;
            this.Scale.WeightReceived += Scale_WeightReceived;
            this.Scale.ButtonPressed -= Scale_ButtonPressed;
            this.Scale.ButtonPressed += Scale_ButtonPressed;

            LogHelper.LogInfo("[mettlerInstrument] <Connect_Scale_Events>", "finish");
        }

        private void Disconnect_Scale_Events()
        {
            LogHelper.LogInfo("[mettlerInstrument] <Disconnect_Scale_Events>", "start");

            // Removing a handler that is not subscribed has no effect, so this may run repeatedly,
            // as in Dispose after PauseMix.
            this.Scale.WeightReceived -= Scale_WeightReceived;
            this.Scale.ButtonPressed -= Scale_ButtonPressed;

            LogHelper.LogInfo("[mettlerInstrument] <Disconnect_Scale_Events>", "finish");
        }
    }
}
