/*
 * Adapts a Mettler scale driver to the mix-instrument contract, so that a scale can drive a
 * layered mix workflow held in a MixRegistration. Initialize attaches the scale and listens for
 * connection changes, and each change copies the scale's info into ScaleInfo, which every
 * descriptive property relies on. The workflow methods (start or resume, next layer, next toner,
 * skip, recalculate, pause, complete) update the registration and send the remaining amount of the
 * selected component to the scale as its target weight. Weight readings and button presses come
 * back through handlers that are attached only while a layer is being poured, and these handlers
 * update the registration and re-raise events. One lock object serializes the workflow calls with
 * the handlers.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.EventArgs;
using AN.InstrumentManager.Common.Enums;

using GalaSoft.MvvmLight.Ioc;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Helpers;

using Mettler.Driver; 
using AN.MM.Mix.Process;
using AN.MM.Scale.Shared.Model;
using AN.MM.Scale.Shared.EventArgs;
using System;
using System.Threading.Tasks;

namespace AN.InstrumentManager.UI.Instruments
{
    public class MettlerInstrument : IMixInstrument
    {
        /// <summary>
        /// Raised only while a MixRegistration exists and someone subscribes; without a subscriber
        /// UpdateToner is not called at all.
        /// </summary>
        public event EventHandler<GenericEventArgs<MixStatus>> WeightStatusReceived;
        /// <summary>
        /// Raised only when the reading differs from the last raised weight by more than 0.001.
        /// </summary>
        public event EventHandler<GenericEventArgs<double>> WeightReceived;
        /// <summary>
        /// Raised only for the Confirm button, always as MixActions.Next.
        /// </summary>
        public event EventHandler<GenericEventArgs<MixActions>> ScaleActionReceived;
        /// <summary>
        /// Raised after ScaleInfo has been refreshed, so subscribers already see the new Id,
        /// IsConnected and so on.
        /// </summary>
        public event EventHandler ConnectionChanged;

        /// <summary>
        /// Holds the last status returned by UpdateToner; pausing or completing does not reset it.
        /// </summary>
        public MixStatus CurrentStatus { get; private set; }

        protected MettlerScale Scale { get; set; }
        /// <summary>
        /// Stays null until the first ConnectionChanged from the scale; until then every
        /// descriptive getter except IsConnected and IsActive throws.
        /// </summary>
        private ScaleInfo ScaleInfo { get; set; }
        /// <summary>
        /// Created by ResumeMix; the other workflow methods dereference it, so StartMix or
        /// ResumeMix has to run first.
        /// </summary>
        private MixRegistration MixRegistration { get; set; }

        /// <summary>
        /// With isActive true the result is the translated active label, ": ", the Id, ", " and the
        /// connection type; with false it is the Id alone.
        /// </summary>
        public string ToShortString(bool isActive)
        {
            if (ScaleInfo == null) throw new Exception("Instrument plugin not properly initialized");
            return string.Format("{0}", isActive ? TranslationHelper.Active + ": " + Id + ", " + ConnectionType : Id);
        }

        public string ToConnectedString()
        {
            if (ScaleInfo == null) throw new Exception("Instrument plugin not properly initialized");
            // The translated text is used as a format string, with InstrumentType filling its {0},
            // and the serial number is appended in parentheses.
            string connectionText = IsConnected ? TranslationHelper.InstrumentConnected : TranslationHelper.InstrumentDisconnected;
            return string.Format(connectionText, InstrumentType) + " (" + SerialNumber + ")";
        }

        /// <summary>
        /// The setters here and below are empty, so assignments are ignored.
        /// </summary>
        public string Id { get { if (ScaleInfo == null) throw new Exception("Instrument plugin not properly initialized"); return ScaleInfo.Id; } set { } }
        public string Name { get { if (ScaleInfo == null) throw new Exception("Instrument plugin not properly initialized"); return ScaleInfo.Name; } set { } }
        public string SerialNumber { get { if (ScaleInfo == null) throw new Exception("Instrument plugin not properly initialized"); return ScaleInfo.SerialNumber; } set { } }
        public string FirmwareVersion { 
            get { 
                if (ScaleInfo == null)
                    throw new Exception("Instrument plugin not properly initialized");
                // A dot is inserted after every second character unless that character is the last
                // one: "0102" gives "01.02", and "12345" gives "12.34.5". Null or empty yields an
                // empty string.
                string version = string.Empty;
                if (!string.IsNullOrEmpty(ScaleInfo.FirmwareVersion))
                {
                    var characters = ScaleInfo.FirmwareVersion.ToCharArray();
                    for (int i = 0; i < characters.Length; i++)
                    {
                        version += characters[i];
                        if (i > 0 && i % 2 == 1 && i < characters.Length - 1)
                            version += ".";
                    }
                }

                return version; 
            } 
            set { } 
        }

        public string ConnectionType { get { if (ScaleInfo == null) throw new Exception("Instrument plugin not properly initialized"); return ScaleInfo.ConnectionType; } set { } }
        public InstrumentType InstrumentType { get { if (ScaleInfo == null) throw new Exception("Instrument plugin not properly initialized"); return ScaleInfo.InstrumentType; } }
        /// <summary>
        /// True whenever ScaleInfo is non-null, which is whatever Scale.Info held at the last
        /// ConnectionChanged.
        /// </summary>
        public bool IsConnected { get { return ScaleInfo != null; } set { } }
        public bool IsActive { get { return IsConnected; } set { } }
        public string MinimumFirmwareVersion { get { return "0.0"; } }
        public bool? IsWiFiConfigured { get; set; }

        /// <summary>
        /// Handlers are detached before the scale is disposed so no reading reaches this object
        /// afterwards; Scale is then null until Initialize is called again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && Scale != null)
            {
                Disconnect_Scale_Events();

                Scale.Dispose();
                Scale = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Shared by every workflow method and both scale handlers.
        /// </summary>
        private readonly object _syncLock = new object();
        /// <summary>
        /// Starting is handled exactly like resuming at the given layer.
        /// </summary>
        public MixLog StartMix(MixLog log, int layerNumber)
        {
            return ResumeMix(log, layerNumber);
        }

        public MixLog ResumeMix(MixLog log, int layerNumber)
        {
            LogHelper.LogInfo("[mettlerInstrument] <ResumeMix>", "start");
            lock (_syncLock)
            {
                // Reconnects from a clean state, then attaches the handlers only after the
                // connection is open.
                if (Scale.Connected)
                    Scale.Disconnect();
                Scale?.Connect(false, 10);
                Connect_Scale_Events();

                // Builds a new registration from the log each time, replacing any earlier one.
                MixRegistration = new MixRegistration(log);
                MixRegistration.Resume(layerNumber);

                MixComponent toner = MixRegistration.CurrentLayer.GetSelectedMixComponent();
                // The target is the amount still to pour: desired 50 and poured 12.5 sends 37.5.
                Scale.SetWeight(toner.DesiredAmount - toner.Poured);
                var ret = MixRegistration.GetMixLog(); 
                LogHelper.LogInfo("[mettlerInstrument] <ResumeMix>", "finish");
                return ret; 
            }
        }

        public MixLog CompleteLayer(bool cancelled)
        {
            LogHelper.LogInfo("[mettlerInstrument] <CompleteLayer>", "start");
            lock (_syncLock)
            {
                // The scale stays connected; only the handlers are detached until NextLayer
                // attaches them again.
                Disconnect_Scale_Events();

                MixRegistration.CompleteLayer(cancelled);

                var ret = MixRegistration.GetMixLog();
                LogHelper.LogInfo("[mettlerInstrument] <CompleteLayer>", "finish");
                return ret;
            }
        }

        public MixLayer NextLayer(MixLayer nextLayer)
        {
            LogHelper.LogInfo("[mettlerInstrument] <NextLayer>", "start");
            lock (_syncLock)
            {
                MixRegistration.CurrentLayer = nextLayer;

                MixComponent toner = MixRegistration.CurrentLayer.GetSelectedMixComponent();

                // Tares before attaching handlers and setting the target, so readings for the new
                // layer start from zero.
                Scale.Tare();
                Connect_Scale_Events();
                Scale.SetWeight(toner.DesiredAmount - toner.Poured);
                LogHelper.LogInfo("[mettlerInstrument] <NextLayer>", "finish");
                return MixRegistration.CurrentLayer; 
            }
        }

        public MixLayer NextToner()
        {
            LogHelper.LogInfo("[mettlerInstrument] <NextToner>", "start");
            lock (_syncLock)
            {
                // The registration picks the next component, and the scale target follows its
                // remaining amount.
                var ret = MixRegistration.NextToner();

                MixComponent toner = ret.GetSelectedMixComponent();
                Scale.SetWeight(toner.DesiredAmount - toner.Poured);
                LogHelper.LogInfo("[mettlerInstrument] <NextToner>", "finish");
                return ret;
            }
        }

        public MixLayer Skip()
        {
            LogHelper.LogInfo("[mettlerInstrument] <Skip>", "start");
            lock (_syncLock)
            {
                // Same pattern as NextToner, with the registration deciding which component
                // becomes selected.
                var ret = MixRegistration.Skip();

                MixComponent toner = ret.GetSelectedMixComponent();
                Scale.SetWeight(toner.DesiredAmount - toner.Poured);
                LogHelper.LogInfo("[mettlerInstrument] <Skip>", "finish");
                return ret;
            }
        }

        public MixLayer Recalculate()
        {
            LogHelper.LogInfo("[mettlerInstrument] <Recalculate>", "start");
            lock (_syncLock)
            {
                // The registration recomputes the layer, and the target is reset from the
                // recomputed selected component.
                var ret = MixRegistration.Recalculate();

                MixComponent toner = ret.GetSelectedMixComponent();
                Scale.SetWeight(toner.DesiredAmount - toner.Poured);
                LogHelper.LogInfo("[mettlerInstrument] <Recalculate>", "finish");
                return ret;
            }
        }

        public MixLog PauseMix()
        {
            LogHelper.LogInfo("[mettlerInstrument] <PauseMix>", "start");
            lock (_syncLock)
            {
                // Pausing the registration first makes the returned log reflect the paused state;
                // the scale is then disconnected and its handlers removed.
                MixRegistration.Pause();
                Scale?.Disconnect();
                Disconnect_Scale_Events();

                var ret = MixRegistration.GetMixLog();
                LogHelper.LogInfo("[mettlerInstrument] <PauseMix>", "finish");
                return ret; 
            }
        }

        public MixLog CompleteMix()
        {
            LogHelper.LogInfo("[mettlerInstrument] <CompleteMix>", "start");
            lock (_syncLock)
            {
                // Same order as PauseMix: update the registration, release the scale, then read
                // the log.
                MixRegistration.CompleteMix();

                Scale?.Disconnect();
                Disconnect_Scale_Events();

                var ret = MixRegistration.GetMixLog();
                LogHelper.LogInfo("[mettlerInstrument] <CompleteMix>", "finish");
                return ret; 
            }
        }

        public MixLayer UpdateBatchIdForActiveToner(string tonerCode, string batchId)
        {
            LogHelper.LogInfo("[mettlerInstrument] <UpdateBatchIdForActiveToner>", "start");
            lock (_syncLock)
            {
                MixComponent toner = MixRegistration.CurrentLayer.GetSelectedMixComponent();

                var ret = MixRegistration.CurrentLayer;
                LogHelper.LogInfo("[mettlerInstrument] <UpdateBatchIdForActiveToner>", "finish");

                return ret; 
            }
        }

        /// <summary>
        /// Not under the lock. Handlers are attached before connecting so the first readings are
        /// caught.
        /// </summary>
        public async Task ConnectAsync()
        {
            await Scale.DisconnectAsync();
            Connect_Scale_Events();
            await Scale.ConnectAsync(false, 10);
        }

        /// <summary>
        /// Handlers are detached before the disconnect so no late reading reaches the registration.
        /// </summary>
        public Task DisconnectAsync()
        {
            Disconnect_Scale_Events();
            return Scale.DisconnectAsync();
        }

        /// <summary>
        /// Sends a target straight to the scale, bypassing the registration and the lock.
        /// </summary>
        public Task SetTargetWeightAsync(double value)
        {
            return Scale.SetWeightAsync(value);
        }

        /// <summary>
        /// The connection handler is subscribed before connecting so the connection event updates
        /// ScaleInfo; weight and button handlers are not attached here.
        /// </summary>
        public void Initialize(MettlerScale scale)
        {
            LogHelper.LogInfo("[mettlerInstrument] <Initialize>", "start");

            Scale = scale;
            Scale.ConnectionChanged += Scale_ConnectionChanged;
            Scale.Connect(true, 300);

            LogHelper.LogInfo("[mettlerInstrument] <Initialize>", "finish");
        }

        /// <summary>
        /// Runs without the lock.
        /// </summary>
        private void Scale_ConnectionChanged(object sender, System.EventArgs e)
        {
            LogHelper.LogInfo("[mettlerInstrument] <Scale_ConnectionChanged>", "start");
            ScaleInfo = Scale.Info;
            ConnectionChanged?.Invoke(this, System.EventArgs.Empty);
            LogHelper.LogInfo("[mettlerInstrument] <Scale_ConnectionChanged>", "finish");
        }

        protected void Scale_WeightReceived(object sender, WeightReceivedEventArgs e)
        {
            LogHelper.LogInfo("[mettlerInstrument] <Scale_WeightReceived>", "start");
            var mTaken = false;
            try
            {
                // TryEnter does not wait: if a workflow method holds the lock, this reading is
                // dropped and the next one is handled instead.
                mTaken = System.Threading.Monitor.TryEnter(_syncLock);
                if (mTaken)
                {
                    // With a last value of 12.000, a reading of 12.0005 is not raised but 12.002
                    // is. The start value is 0, so an initial reading of 0 is not raised.
                    if (Math.Abs(_lastInvokedWeight - e.Weight) > 0.001)
                    {
                        // Throttle messages, don't send duplicated weights
                        _lastInvokedWeight = e.Weight;
                        WeightReceived?.Invoke(sender, new GenericEventArgs<double>(e.Weight));
                    }

                    // Runs on every reading, including ones the weight throttle skipped.
                    if (MixRegistration != null && WeightStatusReceived != null)
                    {
                        CurrentStatus = MixRegistration.UpdateToner(e.Weight);
                        WeightStatusReceived?.Invoke(sender, new GenericEventArgs<MixStatus>(CurrentStatus));
                    }
                }
            }
            finally
            {
                // The lock is released only if it was taken, since exiting a lock that is not held
                // throws.
                if (mTaken)
                {
                    System.Threading.Monitor.Exit(_syncLock);
                }
            }
            LogHelper.LogInfo("[mettlerInstrument] <Scale_WeightReceived>", "finish");
        }

        private double _lastInvokedWeight = 0;
        protected void Scale_ButtonPressed(object sender, ButtonPressedEventArgs e)
        {
            LogHelper.LogInfo("[mettlerInstrument] <Scale_WeightReceived>", "start");
            var mTaken = false;
            try
            {
                // As with weights, a press arriving while a workflow call holds the lock is
                // dropped.
                mTaken = System.Threading.Monitor.TryEnter(_syncLock);
                if (mTaken)
                {
                    switch (e.PressedButton)
                    {
                        // Only the OK button is mapped to an action, and it is raised as Next. All
                        // other buttons are ignored.
                        case ScaleButton.Confirm:
                            ScaleActionReceived?.Invoke(this, new GenericEventArgs<MixActions>(MixActions.Next));
                            break;
                        default:
                            break;
                    }
                }
            }
            finally
            {
                if (mTaken)
                {
                    System.Threading.Monitor.Exit(_syncLock);
                }
            }
            LogHelper.LogInfo("[mettlerInstrument] <Scale_WeightReceived>", "finish");

        }

        private void Connect_Scale_Events()
        {
            LogHelper.LogInfo("[mettlerInstrument] <Connect_Scale_Events>", "start");
            // Removing before adding keeps a single subscription when this is called repeatedly,
            // for example by ResumeMix and then NextLayer; removing a handler that is not attached
            // does nothing.
            Scale.WeightReceived -= Scale_WeightReceived;
            Scale.WeightReceived += Scale_WeightReceived;
            Scale.ButtonPressed -= Scale_ButtonPressed;
            Scale.ButtonPressed += Scale_ButtonPressed;
            LogHelper.LogInfo("[mettlerInstrument] <Connect_Scale_Events>", "finish");
        }

        private void Disconnect_Scale_Events()
        {
            LogHelper.LogInfo("[mettlerInstrument] <Disconnect_Scale_Events>", "start");
            // Removing is harmless when the handlers are already detached, so CompleteLayer
            // followed by PauseMix is fine.
            Scale.WeightReceived -= Scale_WeightReceived;
            Scale.ButtonPressed -= Scale_ButtonPressed;
            LogHelper.LogInfo("[mettlerInstrument] <Disconnect_Scale_Events>", "finish");
        }
    }
}
