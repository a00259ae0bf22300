/*
 * Wraps a RENNEDOR 7500 scale driver as a mix instrument. InitializeAsync opens a short connection
 * to copy the scale's Info into ScaleInfo and then closes it. Until that succeeds, the identity
 * properties and the two string methods throw RENNEDORException. ConnectAsync resets the link,
 * subscribes to the driver's events, reconnects and tares. Driver weight and button events pass a
 * shared non-blocking lock and are re-raised as WeightReceived and ScaleActionReceived.
 * DisconnectAsync and Dispose unsubscribe before closing the driver.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.EventArgs;
using AN.InstrumentManager.Common.Translations;
using AN.IM.Shared.Logger;
using AN.MM.Mix.Process;
using AN.MM.Scale.Shared.EventArgs;
using AN.MM.Scale.Shared.Model;
using RENNEDOR.V7500.Driver;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace AN.InstrumentManager.UI.InstrumentEngine.Instruments
{
    public class PMAV7500Instrument : IMixInstrumentV2
    {
        #region members
        /// <summary>
        /// Shared by both event handlers. Because they use TryEnter, an event that arrives while
        /// the other handler holds the lock is dropped, not queued.
        /// </summary>
        private readonly object _syncLock = new object();
        private readonly ILogger _logger;
        /// <summary>
        /// Last weight forwarded to listeners. It starts at 0, so a first reading within 0.001 of
        /// zero is never raised.
        /// </summary>
        private double _lastInvokedWeight;
        #endregion

        #region events
        public event EventHandler<GenericEventArgs<double>> WeightReceived;

        public event EventHandler<GenericEventArgs<MixActions>> ScaleActionReceived;
        #endregion

        #region properties
        protected RENNEDOR7500Scale Scale { get; set; }

        private ScaleInfo ScaleInfo { get; set; }

        public decimal? MaximumWeight => ScaleInfo.MaximumScaleWeight;
        #endregion

        #region constructors

        public PMAV7500Instrument(ILogger logger)
        {
            _logger = logger;
        }
        #endregion

        #region methods

        public string ToShortString(bool isActive)
        {

            if (ScaleInfo == null)
            {
                throw new RENNEDORException("Instrument plugin not properly initialized");
            }

            // When inactive, returns the Id alone, or empty if it is null. When active, returns
            // the translated active label followed by the Id and ConnectionType.
            return (!isActive) ? Id ?? string.Empty : $"{TranslationHelper.Active}: {Id}, {ConnectionType}";
        }

        public string ToConnectedString()
        {
            if (ScaleInfo == null)
            {
                throw new RENNEDORException("Instrument plugin not properly initialized");
            }

            // The guard above ensures ScaleInfo is set, and IsConnected only tests that, so this
            // always picks the connected text and then appends the serial number in parentheses.
            return (IsConnected ? string.Format(TranslationHelper.InstrumentConnected, InstrumentType) : string.Format(TranslationHelper.InstrumentDisconnected, InstrumentType)) + $" ({SerialNumber})";

        }

        protected virtual void Dispose(bool disposing)
        {
            // Events are detached before the driver is disposed, so no handler runs against it
            // afterwards. Nulling Scale turns a second Dispose call into a no-op.
            if (disposing && Scale != null)
            {
                Disconnect_Scale_Events();
                Scale.Dispose();
                Scale = null;
            }

        }

        public void Dispose()
        {
            // Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Keeps the scale even if connecting fails. Errors are only logged, which leaves ScaleInfo
        /// null, so guarded members keep throwing. The meaning of the arguments true and 300 comes
        /// from the driver.
        /// </summary>
        public async Task InitializeAsync(RENNEDOR7500Scale scale)
        {
            Scale = scale;

            try
            {
                if (await Scale.ConnectAsync(true, 300))
                {
                    ScaleInfo = Scale.Info;
                    await Scale.DisconnectAsync();
                }
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex.Message, ex);
            }
        }

        /// <summary>
        /// Needs InitializeAsync to have set Scale first. A failure while closing an old link is
        /// only logged, so connecting still proceeds. Exceptions from ConnectAsync or TareAsync
        /// reach the caller.
        /// </summary>
        public async Task ConnectAsync()
        {
            try
            {
                if (Scale.Connected)
                {
                    await Scale.DisconnectAsync();
                }
            }
            catch (Exception e)
            {
                _logger.LogError("Scale communication failed.", e);
            }
            // Handlers are attached before the connection opens and the scale is tared.
            Connect_Scale_Events();
            await Scale.ConnectAsync(false, 10);

            await Scale.TareAsync();
        }

        public Task DisconnectAsync()
        {
            // Unsubscribing first stops events being forwarded while the driver closes.
            Disconnect_Scale_Events();
            return Scale.DisconnectAsync();
        }

        public Task SetTargetWeightAsync(double value)
        {
            return Scale.SetWeightAsync(value);
        }

        protected void Scale_WeightReceived(object sender, WeightReceivedEventArgs e)
        {
            bool isEntered = false;
            try
            {
                // TryEnter without a timeout returns at once, so a reading that arrives while the
                // lock is held is discarded.
                isEntered = Monitor.TryEnter(_syncLock);
                // Small changes are filtered out. With 12.3456 stored, 12.3460 differs by 0.0004
                // and is dropped. A reading of 12.3470 is raised and becomes the new reference.
                if (isEntered && (Math.Abs(_lastInvokedWeight - e.Weight) > 0.001))
                {
                    _lastInvokedWeight = e.Weight;
                    // Listeners get the driver's sender, and they run while the lock is still
                    // held.
                    this.WeightReceived?.Invoke(sender, new GenericEventArgs<double>(e.Weight));
                }

            }
            finally
            {
                // Monitor.Exit without ownership would throw SynchronizationLockException, so it
                // runs only when the lock was taken.
                if (isEntered)
                {
                    Monitor.Exit(_syncLock);
                }
            }
        }

        protected void Scale_ButtonPressed(object sender, ButtonPressedEventArgs e)
        {
            bool isEntered = false;
            try
            {
                isEntered = Monitor.TryEnter(_syncLock);
                // Only the Confirm button maps to MixActions.Next. Other buttons are ignored, and
                // here the sender is this instrument.
                if (isEntered && (e.PressedButton == ScaleButton.Confirm))
                {
                    this.ScaleActionReceived?.Invoke(this, new GenericEventArgs<MixActions>(MixActions.Next));
                }

            }
            finally
            {
                if (isEntered)
                {
                    Monitor.Exit(_syncLock);
                }
            }
        }
        #endregion

        /// <summary>
        /// Removing before adding keeps exactly one subscription, however often ConnectAsync runs.
        /// </summary>
        void Connect_Scale_Events()
        {
            Scale.WeightReceived -= Scale_WeightReceived;
            Scale.WeightReceived += Scale_WeightReceived;
            Scale.ButtonPressed -= Scale_ButtonPressed;
            Scale.ButtonPressed += Scale_ButtonPressed;
        }

        void Disconnect_Scale_Events()
        {
            Scale.WeightReceived -= Scale_WeightReceived;
            Scale.ButtonPressed -= Scale_ButtonPressed;
        }

        #region IInstrument
        public string Id
        {
            get
            {
                if (ScaleInfo == null)
                {
                    throw new RENNEDORException("Instrument plugin not properly initialized");
                }

                return ScaleInfo.Id;
            }
            // Assignments are discarded, because the value always comes from ScaleInfo, as with
            // the other identity setters.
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
                    throw new RENNEDORException("Instrument plugin not properly initialized");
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
                    throw new RENNEDORException("Instrument plugin not properly initialized");
                }

                var formattedFWVersion = string.Empty;
                if (!String.IsNullOrEmpty(ScaleInfo.FirmwareVersion))
                {
                    // Inserts a dot after every second character unless it is the last one. So
                    // "0401" becomes "04.01", "040" becomes "04.0" and "12345" becomes "12.34.5".
                    // A null or empty version gives an empty string.
                    char[] chars = ScaleInfo.FirmwareVersion.ToCharArray();
                    for (int i = 0; i < chars.Length; i++)
                    {
                        formattedFWVersion += chars[i].ToString();
                        if ((i > 0) && (i % 2 == 1) && (i < chars.Length - 1)) // format fw as "04.01"
                            formattedFWVersion += ".";
                    }
                }
                return formattedFWVersion;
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

                return ScaleInfo.ConnectionType;
            }
            set { }
        }

        public Common.Enums.InstrumentType InstrumentType
        {
            get
            {
                if (ScaleInfo == null)
                {
                    throw new RENNEDORException("Instrument plugin not properly initialized");
                }

                return ScaleInfo.InstrumentType;
            }
        }

        public bool IsConnected
        {
            get
            {
                // Shows only whether identity info was read, not the live link. It stays true
                // after DisconnectAsync.
                return (ScaleInfo != null);
            }
            set { }
        }

        public bool IsActive
        {
            get
            {
                // Mirrors IsConnected, and its setter ignores the value.
                return IsConnected;
            }
            set
            {

            }
        }

        /// <summary>
        /// A fixed value, not read from the scale.
        /// </summary>
        public string MinimumFirmwareVersion { get { return "0.0"; } }

        public bool? IsWiFiConfigured { get; set; }

        #endregion
    }
}
