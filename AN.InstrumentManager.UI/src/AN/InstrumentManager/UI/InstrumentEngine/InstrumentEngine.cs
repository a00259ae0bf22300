/*
 * Builds and owns one driver per instrument type, choosing the scale drivers from the saved
 * application settings, and turns driver connection changes into an update event and a broadcast
 * to the legacy hub. InitializeDrivers fills the map once under a lock: scale drivers first, then
 * spectro drivers, then it subscribes to every driver's ConnectionChanged and raises
 * OnInstrumentsUpdated. CleanDrivers reverses this by unsubscribing, disposing drivers that are
 * disposable, emptying the map and raising OnInstrumentsCleared. SetComPortConfig saves new scale
 * settings and then runs clean followed by initialize, so the map is rebuilt from the new values.
 */
#nullable disable
namespace AN.InstrumentManager.UI.InstrumentEngine
{
    using AN.IM.Shared.Logger;
    using AN.InstrumentManager.Common.Contracts;
    using AN.InstrumentManager.Common.DataEntities;
    using AN.InstrumentManager.Common.EventArgs;
    using AN.InstrumentManager.Common.Enums;
    using AN.InstrumentManager.Common.Exceptions;
    using AN.InstrumentManager.UI.InstrumentEngine.Drivers;
    using System.Collections.Generic;
    using System;

    public class InstrumentEngine : IInstrumentEngine
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Static, so every engine instance shares this one lock, while each instance has its own
        /// driver map.
        /// </summary>
        private static readonly object lockObject = new object();
        /// <summary>
        /// Dictionary.Add throws on a key that is already present, so each type can be added only
        /// once until CleanDrivers clears the map.
        /// </summary>
        private readonly Dictionary<InstrumentType, IInstrumentDriver> _drivers = new Dictionary<InstrumentType, IInstrumentDriver>();
        private bool _initialized;
        public event Action OnInstrumentsUpdated;
        public event Action OnInstrumentsCleared;

        public InstrumentEngine(ILogger logger)
        {
            _logger = logger;
        }

        public void InitializeDrivers()
        {
            lock (lockObject)
            {
                // A second call returns here instead of adding the same keys again, which would
                // throw.
                if (_initialized)
                {
                    return;
                }
                InitializeScales();
                InitializeSpectros();
                // Subscribing after both Initialize calls makes sure every driver in the map gets
                // the handler.
                foreach (IInstrumentDriver di in _drivers.Values)
                {
                    di.ConnectionChanged += InstrumentDriverOnConnectionChanged;
                }
                InstrumentsUpdated();
                // The flag is set last, after the drivers are added and the update event is
                // raised.
                _initialized = true;
            }
        }

        public void CleanDrivers()
        {
            lock (lockObject)
            {
                foreach (IInstrumentDriver driver in GetDrivers())
                {
                    driver.ConnectionChanged -= InstrumentDriverOnConnectionChanged;
                    if (driver is IDisposable disposableDriver)
                    {
                        disposableDriver.Dispose();
                    }
                }
                // The map is cleared only after the loop, because changing a dictionary while
                // enumerating its values throws.
                _drivers.Clear();
                _initialized = false;
                // Subscribers run while the lock is still held.
                InstrumentsCleared();
            }
        }

        public IEnumerable<IInstrumentDriver> GetDrivers()
        {
            // Returns the dictionary's live value view, not a snapshot, so later adds and clears
            // show through it.
            return _drivers.Values;
        }

        public IInstrumentDriver GetDriver(InstrumentType instrumentType)
        {
            // An invalid type throws, while a valid type with no registered driver yields null
            // from TryGetValue.
            if (!instrumentType.IsValid())
            {
                throw new NoActiveInstrumentException($"Instrument type '{instrumentType}' unknown.");
            }
            _drivers.TryGetValue(instrumentType, out var driver);
            return driver;
        }

        /// <summary>
        /// The settings are saved before the rebuild because InitializeScales reads them back, for
        /// example UseDisconnectedScale true gives a StubScaleDriver whatever the brand.
        /// </summary>
        public void SetComPortConfig(bool useDisconnected, string scaleBrand, string comPort)
        {
            Properties.Settings.Default.ScaleBrand = scaleBrand;
             Properties.Settings.Default.UseDisconnectedScale = useDisconnected;
            Properties.Settings.Default.RENNEDOR_ComPort = comPort;
            Properties.Settings.Default.Save();
            // Clean must come first: with _initialized still true, InitializeDrivers would return
            // without rebuilding.
            CleanDrivers();
            InitializeDrivers();
        }

        private void InitializeSpectros()
        {
            _drivers.Add(InstrumentType.Fractal, new FractalInstrumentDriver(_logger));
            _drivers.Add(InstrumentType.AutomatchicVision, new AutomatchicVisionDriver(_logger));
            // Fractal and AutomatchicVision are always added, AutomatchicX only when its setting
            // is on.
            if(Properties.Settings.Default.AMX_UseInstrument)
            {
                _drivers.Add(InstrumentType.AutomatchicX, new AutomatchicXDriver(_logger));
            }
        }

        private void InitializeScales()
        {
            // The disconnected flag is checked before the brand, so it overrides it.
            if (Properties.Settings.Default.UseDisconnectedScale)
            {
                _drivers.Add(InstrumentType.Stub, new StubScaleDriver(this, _logger));
            }
            else
            {
                // Any brand other than "mettler", including an empty one, falls through to
                // RENNEDOR7500.
                if(Properties.Settings.Default.ScaleBrand.Equals("mettler",StringComparison.OrdinalIgnoreCase))
                {
                    _drivers.Add(InstrumentType.MettlerBBA, new MettlerDriver(this, _logger));
                }
                else
                {
                    _drivers.Add(InstrumentType.RENNEDOR7500Scale, new RENNEDOR7500Driver(this, _logger));
                }
            }
            // Added in every branch, so this scale driver exists whichever brand or mode is set.
            _drivers.Add(InstrumentType.RENNEDORVisionScale, new RENNEDORVisionDriver(_logger));
        }

        private void InstrumentsUpdated()
        {
            // With no subscribers nothing happens.
            OnInstrumentsUpdated?.Invoke();
        }

        private void InstrumentsCleared()
        {
            OnInstrumentsCleared?.Invoke();
        }

        /// <summary>
        /// A change on any driver raises the update event, but the broadcast goes out only when the
        /// event carries an instrument.
        /// </summary>
        private void InstrumentDriverOnConnectionChanged(object sender, InstrumentEventArgs e)
        {
            InstrumentsUpdated();
            if (e.Instrument != null)
            {
                // The clients of the legacy hub (InstrumentManagerProxy) learn of it as ConnectionChangedEvent.
                Helpers.SignalRLegacyHelper.BroadcastConnectionChanged(new JsonInstrument { ConnectionType = e.Instrument.ConnectionType, InstrumentType = e.InstrumentDriver.InstrumentType.GetNameString(), Id = e.Instrument.Id, DisplayName = e.Instrument.Name, SerialNumber = e.Instrument.SerialNumber, IsConnected = e.Instrument.IsConnected });
            }
        }
    }
}
