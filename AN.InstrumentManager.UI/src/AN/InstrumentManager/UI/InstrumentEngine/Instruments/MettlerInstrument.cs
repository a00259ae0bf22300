/*
 * Wraps a Mettler driver scale as a mix instrument. InitializeAsync stores the scale, subscribes
 * to its connection changes and starts a connection. Each connection change copies the scale's
 * info into ScaleInfo, which every descriptive property reads and which alone decides IsConnected
 * and IsActive. ConnectAsync and DisconnectAsync attach or detach the weight and button handlers,
 * which share one lock. Those handlers forward changed weights and Hold presses to this class's
 * own events. InitializeAsync must run before ConnectAsync, DisconnectAsync or
 * SetTargetWeightAsync, since those use Scale directly.
 */
namespace AN.InstrumentManager.UI.InstrumentEngine.Instruments
{
    using AN.InstrumentManager.Common.Contracts;
    using AN.InstrumentManager.Common.Enums;
    using AN.InstrumentManager.Common.EventArgs;
    using AN.InstrumentManager.Common.Translations;
    using AN.MM.Mix.Process;
    using AN.MM.Scale.Shared.EventArgs;
    using AN.MM.Scale.Shared.Model;
    using Mettler.Driver;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public class MettlerInstrument : IMixInstrumentV2
    {
        /// <summary>
        /// Shared by both scale handlers; because they use TryEnter, an event that arrives while
        /// the other handler holds the lock is dropped rather than queued.
        /// </summary>
        private readonly object _syncLock = new object();
        /// <summary>
        /// Starts at 0, so a first reading within 0.001 of zero is not forwarded.
        /// </summary>
        private double _lastInvokedWeight;

        public event EventHandler<GenericEventArgs<double>> WeightReceived;

        public event EventHandler<GenericEventArgs<MixActions>> ScaleActionReceived;

        public event EventHandler ConnectionChanged;

        protected MettlerScale Scale { get; set; }

        /// <summary>
        /// Set only by Scale_ConnectionChanged from Scale.Info; it stays null until the first
        /// connection change, and until then most members throw.
        /// </summary>
        private ScaleInfo ScaleInfo { get; set; }

        public string ToShortString(bool isActive)
        {
            if (ScaleInfo == null)
            {
                throw new Exception($"Instrument plugin not properly initialized");
            }

            // An inactive instrument shows just its Id; the active one gets the translated Active
            // label in front and its connection type after.
            return !isActive ? $"{Id}" : $"{TranslationHelper.Active}: {Id}, {ConnectionType}";
        }

        public string ToConnectedString()
        {
            if (ScaleInfo == null)
            {
                throw new Exception($"Instrument plugin not properly initialized");
            }

            // The translated connected or disconnected text is used as a format string filled with
            // the instrument type, and the serial number is appended in parentheses.
            return string.Format(this.IsConnected ? TranslationHelper.InstrumentConnected : TranslationHelper.InstrumentDisconnected, this.InstrumentType) + $" ({this.SerialNumber})";
        }

        /// <summary>
        /// Assignments to this and the other string properties are ignored; the value always comes
        /// from ScaleInfo.
        /// </summary>
        public string Id
        {
            get
            {
                if (ScaleInfo == null)
                {
                    throw new Exception($"Instrument plugin not properly initialized");
                }

                return ScaleInfo.Id;
            }

            set { }
        }

        public string Name
        {
            get
            {
                if (ScaleInfo == null)
                {
                    throw new Exception($"Instrument plugin not properly initialized");
                }

                return ScaleInfo.Name;
            }

            set { }
        }

        public string SerialNumber
        {
            get
            {
                if (ScaleInfo == null)
                {
                    throw new Exception($"Instrument plugin not properly initialized");
                }

                return ScaleInfo.SerialNumber;
            }

            set { }
        }

        public string FirmwareVersion
        {
            get
            {
                if (ScaleInfo == null)
                {
                    throw new Exception($"Instrument plugin not properly initialized");
                }

                // Inserts a dot after every second character except the last, so "0102" becomes
                // "01.02" and "12345" becomes "12.34.5"; null or empty firmware text yields an
                // empty string.
                var formattedValue = string.Empty;
                if (!string.IsNullOrEmpty(ScaleInfo.FirmwareVersion))
                {
                    char[] chars = ScaleInfo.FirmwareVersion.ToCharArray();
                    for (int i = 0; i < chars.Length; i++)
                    {
                        formattedValue += chars[i];
                        if (i > 0 && i % 2 == 1 && i < chars.Length - 1)
                        {
                            formattedValue += ".";
                        }
                    }
                }

                return formattedValue;
            }

            set { }
        }

        public string ConnectionType
        {
            get
            {
                if (ScaleInfo == null)
                {
                    throw new Exception($"Instrument plugin not properly initialized");
                }

                return ScaleInfo.ConnectionType;
            }

            set { }
        }

        public InstrumentType InstrumentType
        {
            get
            {
                if (ScaleInfo == null)
                {
                    throw new Exception($"Instrument plugin not properly initialized");
                }

                return ScaleInfo.InstrumentType;
            }
        }

        public bool IsConnected
        {
            // Connected here means only that info has arrived from a connection change; nothing in
            // this class sets ScaleInfo back to null.
            get { return this.ScaleInfo != null; }
            set { }
        }

        public bool IsActive
        {
            get { return this.IsConnected; }
            set { }
        }

        public string MinimumFirmwareVersion => "0.0";

        public bool? IsWiFiConfigured { get; set; } = null;

        public decimal? MaximumWeight => null;

        /// <summary>
        /// Detaches the weight and button handlers before disposing the driver scale, then drops
        /// the reference so a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && Scale != null)
            {
                Disconnect_Scale_Events();

                this.Scale.Dispose();
                this.Scale = null;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put extra code in Dispose(bool)
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #region IMixInstrument implementation

        public async Task ConnectAsync()
        {
            // Disconnecting first lets a connect start from any state, and the handlers are
            // attached before ConnectAsync so events from the new connection reach them.
            await this.Scale.DisconnectAsync();

            Connect_Scale_Events();

            await this.Scale.ConnectAsync(false, 10);
        }

        public Task DisconnectAsync()
        {
            // Handlers are removed before the disconnect starts, so no weight or button event is
            // forwarded while it runs.
            Disconnect_Scale_Events();

            return this.Scale.DisconnectAsync();
        }

        public Task SetTargetWeightAsync(double value)
        {
            return this.Scale.SetWeightAsync(value);
        }
        #endregion

        #region instrument specific wrappers
        public async Task InitializeAsync(MettlerScale scale)
        {
            // This ConnectionChanged subscription is not touched by Disconnect_Scale_Events, so
            // ScaleInfo keeps updating across ConnectAsync and DisconnectAsync calls.
            this.Scale = scale;
            this.Scale.ConnectionChanged += Scale_ConnectionChanged;
            await this.Scale.ConnectAsync(true, 300);
        }

        private void Scale_ConnectionChanged(object sender, EventArgs e)
        {
            // ScaleInfo is refreshed before the event is raised, so listeners reading Id or
            // IsConnected see the new state.
            ScaleInfo = Scale.Info;
            this.ConnectionChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Event handling
        /// <summary>
        /// event handler for weight changes. Although a ScaleAction event could also be raised from a weight change, only the actual weight event handler should raise those.
        /// </summary>
        /// <param name="sender">The Mettler Scale object</param>
        /// <param name="e">contains weight and unit info</param>
        protected void Scale_WeightReceived(object sender, WeightReceivedEventArgs e)
        {
            if (Monitor.TryEnter(_syncLock))
            {
                try
                {
                    // Forwards only a change of more than 0.001 from the last forwarded weight:
                    // after 1.0000, a reading of 1.0005 is dropped, while 1.0020 is forwarded and
                    // becomes the new reference. The driver scale is passed on as sender.
                    if (Math.Abs(_lastInvokedWeight - e.Weight) > 0.001)
                    {
                        _lastInvokedWeight = e.Weight;
                        this.WeightReceived?.Invoke(sender, new GenericEventArgs<double>(e.Weight));
                    }
                }
                finally
                {
                    Monitor.Exit(_syncLock);
                }
            }
        }

        /// <summary>
        /// event handler for scale buttons pressed.
        /// </summary>
        /// <param name="sender">The Mettler Scale object</param>
        /// <param name="e">contains a scale button and a press(click) type</param>
        protected void Scale_ButtonPressed(object sender, ButtonPressedEventArgs e)
        {
            if (Monitor.TryEnter(_syncLock))
            {
                try
                {
                    // Only the Hold button maps to a Pause action; other buttons are ignored. Here
                    // this instrument, not the scale, is the sender.
                    if (e.PressedButton == ScaleButton.Hold)
                    {
                        this.ScaleActionReceived?.Invoke(this, new GenericEventArgs<MixActions>(MixActions.Pause));
                    }
                }
                finally
                {
                    Monitor.Exit(_syncLock);
                }
            }
        }
        #endregion

        #region private methods
        private void Connect_Scale_Events()
        {
            // Removing before adding leaves exactly one subscription per event, however often
            // ConnectAsync is called.
            this.Scale.WeightReceived -= Scale_WeightReceived;
            this.Scale.WeightReceived += Scale_WeightReceived;

            this.Scale.ButtonPressed -= Scale_ButtonPressed;
            this.Scale.ButtonPressed += Scale_ButtonPressed;
        }

        private void Disconnect_Scale_Events()
        {
            this.Scale.WeightReceived -= Scale_WeightReceived;
            this.Scale.ButtonPressed -= Scale_ButtonPressed;
        }
        #endregion
    }
}
