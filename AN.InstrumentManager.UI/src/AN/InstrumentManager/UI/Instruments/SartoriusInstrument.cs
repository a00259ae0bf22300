/*
 * Adapts a RENNEDOR7500Scale driver to the program's instrument interface: it reports the scale's
 * descriptive data, lets callers connect, tare and set a weight, and passes weight readings on.
 * Initialize must run first; it connects once only to read ScaleInfo, and while ScaleInfo is null
 * every descriptive property throws RENNEDORException. Connect, SetWeight and Disconnect share
 * _syncLock. The scale's WeightReceived event is re-raised as OnWeightReceived only when that lock
 * can be taken. Connect attaches the scale handler and Disconnect detaches it.
 */
using System;

using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Helpers;
using AN.MM.Scale.Shared.EventArgs;
using AN.MM.Scale.Shared.Model;
using AN.InstrumentManager.Common.EventArgs;
using RENNEDOR.V7500.Driver;

namespace AN.InstrumentManager.UI.Instruments
{
    /// <summary>
    /// Wraps a RENNEDOR7500Scale; the descriptive properties are only usable after Initialize has read
    /// ScaleInfo from the scale.
    /// </summary>
    public class SartoriusInstrument : IInstrument, IDisposable
    {
        /// <summary>
        /// Raised with the weight of each scale reading whose handler can take _syncLock at once; a
        /// reading that arrives while another thread holds the lock is dropped.
        /// </summary>
        public event EventHandler<GenericEventArgs<double>> OnWeightReceived;

        /// <summary>
        /// Set by Initialize; Dispose releases the driver and clears it.
        /// </summary>
        protected RENNEDOR7500Scale Scale { get; set; }

        /// <summary>
        /// Holds information about the instrument
        /// </summary>
        private ScaleInfo ScaleInfo { get; set; }

        // lock object
        private readonly object _syncLock = new object();

        #region IInstrument
        public string ToShortString(bool isActive)
        {
            if (ScaleInfo == null)
            {
                throw new RENNEDORException("Instrument plugin not properly initialized");
            }

            // Active form is the translated Active label, then ": ", Id, ", ", ConnectionType;
            // inactive form is Id alone, or an empty string when Id is null.
            return isActive ? TranslationHelper.Active + ": " + Id + ", " + ConnectionType : Id ?? string.Empty;
        }

        public string ToConnectedString()
        {
            if (ScaleInfo == null)
            {
                throw new RENNEDORException("Instrument plugin not properly initialized");
            }

            var templateString =
                IsConnected ? TranslationHelper.InstrumentConnected : TranslationHelper.InstrumentDisconnected;

            // The translated template is filled with the instrument type at its placeholder, then
            // the serial number is appended in parentheses; the choice of template depends on
            // IsConnected, which only tells whether ScaleInfo was read.
            return string.Format(templateString, InstrumentType) + " (" + SerialNumber + ")";
        }

        /// <summary>
        /// Read-only in effect: the setter discards its value, like the other empty setters here,
        /// so the id always comes from ScaleInfo.
        /// </summary>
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
            // ReSharper disable once ValueParameterNotUsed
            set
            {
            }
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
            // ReSharper disable once ValueParameterNotUsed
            set
            {
            }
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
            // ReSharper disable once ValueParameterNotUsed
            set
            {
            }
        }

        public string FirmwareVersion
        {
            get
            {
                if (ScaleInfo == null)
                {
                    throw new RENNEDORException("Instrument plugin not properly initialized");
                }

                // Inserts a dot after every second character except the last. "1204": at i=1 the
                // value is "12" and gets "12.", then "12.04". "12345" gives "12.34.5". A null or
                // empty version yields an empty string.
                string value = string.Empty;
                if (!string.IsNullOrEmpty(ScaleInfo.FirmwareVersion))
                {
                    char[] chars = ScaleInfo.FirmwareVersion.ToCharArray();

                    for (int i = 0; i < chars.Length; i++)
                    {
                        value += chars[i];
                        // The i < chars.Length - 1 test prevents a trailing dot, so "12" stays
                        // "12" rather than becoming "12.".
                        if (i > 0 && i % 2 == 1 && i < chars.Length - 1)
                        {
                            value += ".";
                        }
                    }
                }

                return value;
            }
            // ReSharper disable once ValueParameterNotUsed
            set
            {
            }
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
            // ReSharper disable once ValueParameterNotUsed
            set
            {
            }
        }

        public InstrumentType InstrumentType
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
                // True once Initialize has read ScaleInfo, whether or not Scale is connected at
                // the moment; IsActive returns this same value.
                return ScaleInfo != null;
            }
            // ReSharper disable once ValueParameterNotUsed
            set
            {
            }
        }

        public bool IsActive
        {
            get
            {
                return IsConnected;
            }
            // ReSharper disable once ValueParameterNotUsed
            set
            {
            }
        }

        /// <summary>
        /// Always "0.0", whatever the scale reports.
        /// </summary>
        public string MinimumFirmwareVersion { get { return "0.0"; } }
        public bool? IsWiFiConfigured { get; set; }

        #endregion

        #region Initialization

        /// <summary>
        /// Init method required for driver instantiation during instrument management service startup
        /// </summary>
        public void Initialize(RENNEDOR7500Scale scale)
        {
            LogHelper.LogInfo("[sartoriusInstrument] <Initialize>", "start");

            // Connects only long enough to read Scale.Info; if Connect returns false, ScaleInfo
            // stays null and the descriptive properties keep throwing.
            Scale = scale;
            if (Scale.Connect())
            {
                ScaleInfo = Scale.Info;
                // Closing this connection means a later Connect finds the scale disconnected,
                // opens it again and attaches the WeightReceived handler.
                Scale.Disconnect();
            }

            LogHelper.LogInfo("[sartoriusInstrument] <Initialize>", "finish");
        }

        /// <summary>
        /// Upon implementing this pattern, assume Dispose() will be called whenever your object 
        /// must release any unmanaged resources, not just when you are finished using it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Scale is set to null after disposal so a repeated Dispose does not dispose the
                // driver twice.
                if (Scale != null)
                {
                    Scale.Dispose();
                    Scale = null;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        #region Command implementation

        public bool Connect()
        {
            LogHelper.LogInfo("[sartoriusInstrument] <Connect>", "start");

            lock (_syncLock)
            {
                // When the scale is already connected the handler is not added again, which keeps
                // a single subscription per open connection.
                bool connected = Scale.Connected;
                if (!connected)
                {
                    connected = Scale.Connect();

                    if (connected)
                    {
                        Scale.WeightReceived += Scale_WeightReceived;
                    }
                }

                LogHelper.LogInfo("[sartoriusInstrument] <Connect>", "finish");
                // Returns whether the scale is connected.
                return connected;
            }
        }

        public bool SetWeight(double value)
        {
            LogHelper.LogInfo("[sartoriusInstrument] <SetWeight>", "start");

            lock (_syncLock)
            {
                bool success = false;

                if (Scale.Connected)
                {
                    // Tares before setting the value; when the scale is not connected neither step
                    // runs and false is returned.
                    Scale.Tare();
                    Scale.SetWeight(value);
                    success = true;
                }

                LogHelper.LogInfo("[sartoriusInstrument] <SetWeight>", "finish");
                return success;
            }
        }

        public void Disconnect()
        {
            LogHelper.LogInfo("[sartoriusInstrument] <Disconnect>", "start");

            lock (_syncLock)
            {
                // Detaches the handler only while connected, matching Connect, which attaches it
                // only when it opens the connection.
                if (Scale.Connected)
                {
                    Scale.WeightReceived -= Scale_WeightReceived;
                    Scale.Disconnect();
                }

                LogHelper.LogInfo("[sartoriusInstrument] <Disconnect>", "finish");
            }
        }

        #endregion
        
        #region EventHandler

        protected void Scale_WeightReceived(object sender, WeightReceivedEventArgs args)
        {
            LogHelper.LogInfo("[sartoriusInstrument] <Scale_WeightReceived>", "start");

            var lockTaken = false;

            try
            {
                // TryEnter without a timeout returns at once; if another thread holds the lock in
                // Connect, SetWeight or Disconnect, this reading is skipped instead of waiting.
                System.Threading.Monitor.TryEnter(_syncLock, ref lockTaken);
                if (lockTaken)
                {
                    // Copies the delegate so that a handler removed on another thread between the
                    // null check and the call cannot cause a null invocation.
                    var handler = OnWeightReceived;
                    if (handler != null)
                    {
                        // The scale's sender is passed through unchanged; only the weight is
                        // carried in the new args.
                        handler(sender, new GenericEventArgs<double>(args.Weight));
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(_syncLock);
                }
            }

            LogHelper.LogInfo("[sartoriusInstrument] <Scale_WeightReceived>", "finish");
        }
        #endregion
    }
}
