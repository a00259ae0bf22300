// Stand-in for the AMV instrument SDK, which can't be had here: a simulated instrument that
// runs in-process. This file: the simulated instruments the SDK's discovery finds. A test (or
// whoever plays the user at the instrument) adds, plugs and removes them and measures records.
using System;
using System.Collections.Generic;
using System.Linq;
using ColorResearch.Drivers.AutomatchicVision.Enums;

namespace ColorResearch.Drivers.AutomatchicVision
{
    /// <summary>
    /// One simulated instrument with its own state: worklist, WiFi, switch-off time, clock and
    /// worklist transfer state. It is reachable over USB while UsbPlugged and over WiFi once
    /// WiFi is configured.
    /// </summary>
    public class SimulatedInstrument
    {
        private static readonly List<SimulatedInstrument> _instruments = new List<SimulatedInstrument>();
        private readonly object _lock = new object();
        private AutomatchicVisionWorklist _worklist = new AutomatchicVisionWorklist();
        private TimeSpan _clockOffset;
        private bool _usbPlugged;
        private bool _wifiConfigured;
        private bool _unreadMeasurements;

        private SimulatedInstrument(string serialNumber)
        {
            SerialNumber = serialNumber;
            InstrumentName = "AutomatchicVision " + serialNumber;
        }

        /// <summary>
        /// Raised when an instrument is added, removed, plugged, unplugged or gets WiFi.
        /// </summary>
        internal static event Action Changed;

        /// <summary>
        /// Raised when an instrument asks the host to synchronize.
        /// </summary>
        internal static event Action<SimulatedInstrument> SynchronizeRequested;

        public static IList<SimulatedInstrument> Instruments
        {
            get { lock (_instruments) return _instruments.ToList(); }
        }

        public static SimulatedInstrument Add(string serialNumber, bool usbPlugged = true, bool wifiConfigured = false)
        {
            var instrument = new SimulatedInstrument(serialNumber) { _usbPlugged = usbPlugged, _wifiConfigured = wifiConfigured };
            lock (_instruments) _instruments.Add(instrument);
            Changed?.Invoke();
            return instrument;
        }

        public static void Remove(SimulatedInstrument instrument)
        {
            lock (_instruments) _instruments.Remove(instrument);
            Changed?.Invoke();
        }

        public string SerialNumber { get; }

        public string InstrumentName { get; set; }

        public Version FirmwareVersion { get; set; } = new Version(2, 1, 0);

        public bool Calibrated { get; set; } = true;

        public bool UsbPlugged
        {
            get { return _usbPlugged; }
            set { _usbPlugged = value; Changed?.Invoke(); }
        }

        public bool WifiConfigured
        {
            get { return _wifiConfigured; }
            set { _wifiConfigured = value; Changed?.Invoke(); }
        }

        public EnumCountries? WifiCountry { get; private set; }

        /// <summary>
        /// An instrument in error reports DEVICE_ERROR when it connects.
        /// </summary>
        public bool InError { get; set; }

        public int SwitchOffTime { get; private set; } = 300;

        public EnumWorklistTransferState WorklistTransferState { get; private set; } = EnumWorklistTransferState.ENABLED;

        /// <summary>
        /// The instrument's clock, as last set by the host.
        /// </summary>
        public DateTime Clock => DateTime.UtcNow + _clockOffset;

        public AutomatchicVisionWorklist Worklist
        {
            get { lock (_lock) return _worklist.Copy(); }
        }

        public EnumSystemSubstate SystemSubstate =>
            InError ? EnumSystemSubstate.DEVICE_ERROR : _unreadMeasurements ? EnumSystemSubstate.DEVICE_UPDATING : EnumSystemSubstate.DEVICE_IDLE;

        /// <summary>
        /// The user measures the first unmeasured worklist record of that name. The instrument
        /// then asks the host to synchronize, unless its worklist transfer state forbids it.
        /// </summary>
        public AutomatchicVisionMeasurement Measure(string recordName)
        {
            AutomatchicVisionMeasurement measurement;
            bool askToSynchronize;
            lock (_lock)
            {
                var record = _worklist.Records.FirstOrDefault(r => r.Name == recordName && !r.Measured);
                if (record == null)
                {
                    throw new InvalidOperationException("No unmeasured worklist record named '" + recordName + "'");
                }

                record.Measurement = Compute(record);
                measurement = record.Measurement.Copy();
                _unreadMeasurements = true;
                askToSynchronize = WorklistTransferState != EnumWorklistTransferState.DISABLED;
                if (WorklistTransferState == EnumWorklistTransferState.ENABLED_FOR_ONE_CYCLE)
                {
                    WorklistTransferState = EnumWorklistTransferState.DISABLED;
                }
            }

            if (askToSynchronize)
            {
                SynchronizeRequested?.Invoke(this);
            }

            return measurement;
        }

        internal bool IsReachable(ConnectionType connectionType)
        {
            lock (_instruments)
            {
                if (!_instruments.Contains(this))
                {
                    return false;
                }
            }

            return connectionType == ConnectionType.Usb ? _usbPlugged : _wifiConfigured;
        }

        internal AutomatchicVisionWorklist ReadWorklist(bool onlyMeasured)
        {
            lock (_lock)
            {
                var worklist = _worklist.Copy();
                if (onlyMeasured)
                {
                    worklist.Records.RemoveAll(r => !r.Measured);
                }

                _unreadMeasurements = false;
                return worklist;
            }
        }

        internal void WriteWorklist(AutomatchicVisionWorklist worklist, bool cleanBeforeTransfer)
        {
            lock (_lock)
            {
                var copy = worklist.Copy();
                if (!cleanBeforeTransfer)
                {
                    copy.Records.InsertRange(0, _worklist.Records);
                }

                _worklist = copy;
            }
        }

        internal void SetClock(DateTime dateTime)
        {
            _clockOffset = dateTime - DateTime.UtcNow;
        }

        internal void SetWorklistTransferState(EnumWorklistTransferState state)
        {
            WorklistTransferState = state;
        }

        internal bool SetSwitchOffTime(int seconds)
        {
            if (seconds < 0)
            {
                return false;
            }

            SwitchOffTime = seconds;
            return true;
        }

        internal WiFiEnabledInfo EnableWifi(EnumCountries country, bool force)
        {
            if (!Enum.IsDefined(typeof(EnumCountries), country))
            {
                return new WiFiEnabledInfo { Result = "ERROR", Reason = "Unknown country " + (int)country };
            }

            if (_wifiConfigured && !force)
            {
                return new WiFiEnabledInfo { Result = "ALREADY_CONFIGURED" };
            }

            WifiCountry = country;
            WifiConfigured = true;
            return new WiFiEnabledInfo { Result = "OK" };
        }

        /// <summary>
        /// The reading follows from the record: a hash of name, car make and colour code places
        /// a reflectance band in the spectrum; a given coarseness makes it an effect paint whose
        /// reflectance falls from 25 to 110 degrees, otherwise all angles read alike (solid).
        /// </summary>
        private AutomatchicVisionMeasurement Compute(AutomatchicVisionWorklistRecord record)
        {
            var seed = 2166136261;
            foreach (var c in record.Name + "|" + record.Carmake + "|" + record.ColorCode)
            {
                seed = (seed ^ c) * 16777619;
            }

            var peak = 400 + seed % 301;
            var width = 40 + (seed >> 9) % 120;
            var floor = 3 + (seed >> 16) % 20;
            var height = 20 + (seed >> 21) % 60;
            var effect = record.Coarseness < 0 ? 0 : 0.5 + record.Coarseness / 10.0;

            var measurement = new AutomatchicVisionMeasurement
            {
                TimeStamp = Clock,
                SerialNumber = SerialNumber,
                CalibrationValid = Calibrated,
                SurfaceTemperature = 20 + seed % 80 / 10.0
            };
            foreach (var angle in AutomatchicVisionMeasurement.Angles)
            {
                var factor = Math.Max(0.1, 1 + effect * (45 - angle) / 60.0);
                measurement.Reflections[angle] = Enumerable.Range(0, 31)
                    .Select(i => (measurement.WavelengthStart + i * measurement.WavelengthStep - peak) / (double)width)
                    .Select(x => Math.Round((floor + height * Math.Exp(-x * x)) * factor, 2))
                    .ToArray();
            }

            return measurement;
        }
    }
}
