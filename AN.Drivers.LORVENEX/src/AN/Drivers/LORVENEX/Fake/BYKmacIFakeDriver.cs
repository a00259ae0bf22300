/*
 * Simulates an instrument for the IBYKDriver interface with no hardware behind it. Identity,
 * settings, temperatures and calibration state are fixed values, and most setters and calibration
 * calls simply return true. Measurement data comes from FakeMeasurementHandler:
 * TakeMeasurementColorAndTexture fills _nextMeasurement and _nextTexture by ref, and the spectral,
 * Lab and worklist getters read those fields, taking a measurement first if none is held.
 * Connection handling caches one connection built from the static identity, and Connect accepts
 * only connections carrying CatalogNr. The event raisers remember the active command between a
 * start call and the matching finish or fail call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;
using AN.Drivers.LORVENEX.Interfaces;

namespace AN.Drivers.LORVENEX.Fake
{
    public class BYKmacIFakeDriver : IBYKDriver
    {
        /// <summary>
        /// Replaced on every measurement; GetOEMTextureValues returns it unchanged, so it stays
        /// null until the first measurement is taken.
        /// </summary>
        private BYKmacOEMTexture _nextTexture;
        /// <summary>
        /// KeyValuePair is a struct, so before any measurement both Key and Value are null; the
        /// getters below test Value for null to decide whether to measure first.
        /// </summary>
        private KeyValuePair<WorkListRecord, Dictionary<GeometryCode, double[]>> _nextMeasurement;
        /// <summary>
        /// Set by Connect and cleared by Disconnect and Dispose; CurrentConnection throws while it
        /// is null.
        /// </summary>
        private BYKConnection _currentConnection;
        /// <summary>
        /// Holds the command between InvokeCommandExecutionStarted and the matching finish or fail
        /// call. A nullable with no value gives an empty string from ToString, which is the name
        /// reported if finish or fail runs without a start.
        /// </summary>
        private DriverCommand? _activeCommand = null;

        // serial number has to be unique in the application. That's why it is set to a very high number.
        public static readonly int SerialNr = 9999991;
        /// <summary>
        /// Connect rejects any connection whose catalog number differs from this value, and
        /// CreateConnection stamps it onto the connection it builds.
        /// </summary>
        public static readonly int CatalogNr = 999999;
        public static readonly byte TypeNr = 99;
        private static readonly string _version = "99.99";
        /// <summary>
        /// Built once from the constants above: the serial number is passed both as an int and as a
        /// string, and _version fills every version field.
        /// </summary>
        private static readonly LORVENEXInstrument _instrumentInfo = new LORVENEXInstrument(SerialNr, CatalogNr.ToString(), _version, _version, _version, ActiveFirmware.Unknown, _version, _version, SerialNr.ToString(), TypeNr, 1);
        private static readonly LORVENEXVersionInfo _versionInfo = new LORVENEXVersionInfo(1, 0, 0, 1, 0);
        private static readonly InstrumentSettings _instrumentSettings = new InstrumentSettings();
        private static readonly BYKmacLEDVoltages _ledVoltages = new BYKmacLEDVoltages();

        /// <summary>
        /// Returned by GetCameraFlags. Every limit and the 75° geometry are off, which matches
        /// HasPowerLEDForAngle75Installed returning false.
        /// </summary>
        private static readonly CameraSettings _cameraSettings = new CameraSettings()
        {
            DiffuseFilterEnabled = false,
            ExposureTimeControl = ExposureTimeControl.Maximum,
            LimitEnabledForDiff = false,
            LimitEnabledForGeo15 = false,
            LimitEnabledForGeo45 = false,
            LimitEnabledForGeo75 = false,
            Geometry75Enabled = false
        };

        /// <summary>
        /// Static, so the lock is shared by all instances, although each instance has its own
        /// connection list; it guards only the replacement of that list.
        /// </summary>
        private static readonly object _syncObject = new object();

        public string NativeDriver => string.Empty;
        public Version NativeVersion => new Version("0.1");

        public BYKmacIFakeDriver()
        {
            // Runs before any measurement call, so the handler's data folder step has already
            // happened when GetNextMeasurement is first used.
            FakeMeasurementHandler.EnsureDataFolder();
        }

        #region Base Methods

        public LORVENEXInstrument GetInstrumentInfo()
        {
            return _instrumentInfo;
        }

        public LORVENEXVersionInfo GetVersionInfo()
        {
            return _versionInfo;
        }

        public DateTime GetInstrumentDateTime()
        {
            return DateTime.Now;
        }

        public InstrumentSettings GetInstrumentSettings()
        {
            return _instrumentSettings;
        }

        public BYKmacLEDVoltages GetLEDVoltages()
        {
            return _ledVoltages;
        }

        public double[] GetLEDTemperatures()
        {
            // Empty array: the fake reports no LED temperatures rather than made-up values.
            return new double[0];
        }

        public double GetSurfaceTemperatureActual()
        {
            return 22d;
        }

        public double GetUnitTemperatureActual()
        {
            return 22d;
        }

        public double GetUnitTemperatureLastMeasurement()
        {
            return 22d;
        }

        public double GetSurfaceTemperatureLastMeasurement()
        {
            return 22d;
        }

        #endregion

        #region Placeholder Methods for Communication with ReflectometerApp 

        /// <summary>
        /// Null until the first GetInstruments call, so GetInstrumentBySerialNumber finds nothing
        /// before a scan.
        /// </summary>
        private List<BYKConnection> _availableConnections { get; set; }

        public IEnumerable<BYKConnection> GetInstruments(bool rescan = false)
        {
            return ScanInstruments(null, rescan);
        }

        /// <summary>
        /// Builds a new one-element list when a rescan is asked for or no list exists yet;
        /// otherwise the cached list is returned as is.
        /// </summary>
        protected IEnumerable<BYKConnection> ScanInstruments(int[] supportedCatalogNumbers, bool reScan)
        {
            if (reScan || _availableConnections == null)
            {
                lock (_syncObject)
                {
                    _availableConnections = new List<BYKConnection>
                    {
                        CreateConnection()
                    };
                }
            }

            return _availableConnections;
        }

        private BYKConnection CreateConnection()
        {
            // CatalogNumber is set in the initializer so that this connection passes the catalog
            // check in Connect.
            return new BYKConnection(
                "LORVENEX-mac",
                SerialNr,
                TypeNr,
                _instrumentInfo.Type,
                _instrumentInfo.SubType,
                _instrumentInfo.FirmwareVersion)
            {
                CatalogNumber = CatalogNr
            };
        }

        public BYKConnection GetInstrumentBySerialNumber(int serialNumber)
        {
            // Searches only the cached list: after a scan, 9999991 yields the fake connection, and
            // any other number yields null.
            return _availableConnections?.FirstOrDefault(connection => connection.SerialNumber == serialNumber);
        }

        public BYKConnection CurrentConnection
        {
            get
            {
                if (_currentConnection == null)
                {
                    // The event raisers read this property, so raising a command event while
                    // disconnected throws this exception.
                    throw new BYKConnectionException("No instrument was connected, use Connect() command to initialize instrument.");
                }
                return _currentConnection;
            }
        }

        public void Connect(BYKConnection connection)
        {
            // Checks run in order: a null connection gives ArgumentNullException, and a connection
            // with catalog number 123 gives BYKConnectionException. A valid call replaces any
            // current connection without disconnecting it first.
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }
            if (connection.CatalogNumber != CatalogNr)
            {
                throw new BYKConnectionException($"catalog nr of connection: {connection.CatalogNumber} is not correct, it should be {CatalogNr} to use a fake instrument.");
            }

            _currentConnection = connection;
        }

        public void Disconnect()
        {
            _currentConnection = null;
        }

        public bool IsConnected()
        {
            return _currentConnection != null;
        }

        #endregion

        #region Commands Handling

        public event InstrumentConnectionHandler CommandExecutionStarted;
        public event InstrumentConnectionHandler CommandExecutionFailed;
        public event InstrumentConnectionHandler CommandExecutionFinished;

        protected void InvokeCommandExecutionStarted(DriverCommand commandBeingExecuted)
        {
            // Stored before the event is raised so that the later finish or fail call can report
            // the same command name.
            _activeCommand = commandBeingExecuted;
            CommandExecutionStarted?.Invoke(new EventArgs.CommandExecutionEventArgs(this.CurrentConnection, _activeCommand.ToString(),
                null));
        }

        protected void InvokeCommandExecutionFailed(Exception exception)
        {
            // The name is captured before the field is cleared, because the event arguments are
            // built afterwards.
            var commandName = _activeCommand.ToString();
            _activeCommand = null;
            // When no handler is subscribed, the exception goes to the caller instead of being
            // swallowed.
            if (CommandExecutionFailed == null)
            {
                throw exception;
            }

            CommandExecutionFailed.Invoke(new EventArgs.CommandExecutionEventArgs(this.CurrentConnection, commandName, exception));
        }

        protected void InvokeCommandExecutionFinished()
        {
            // Clears the active command even when no handler is subscribed, so the next start
            // begins from a clean state.
            var commandName = _activeCommand.ToString();
            _activeCommand = null;
            CommandExecutionFinished?.Invoke(new EventArgs.CommandExecutionEventArgs(this.CurrentConnection, commandName, null));

        }

        #endregion
        
        #region Helpers
        
        public BYKmacCalibrationInfo GetCalibrationInfo()
        {
            // A new object on every call. All calibrations are reported as done and the dates fall
            // one hour before now, so they always look recent.
            return new BYKmacCalibrationInfo
            {
                BlackCalibrated = true,
                CameraCalibrated = true,
                PinsCalibrated = true,
                WhiteCalibrated = true,
                LastCyanCheckSurfaceTemperature = 22,
                LastCyanCheckUnitTemperature = 22,
                CyanCheckInterval = 28,
                LastCameraCalibrationDate = DateTime.Now.AddHours(-1),
                LastCyanCheckDate = DateTime.Now.AddHours(-1),
                LastWhiteCalibrationDate = DateTime.Now.AddHours(-1)
            };
        }

        public bool CalibratePins()
        {
            return true;
        }

        public bool CalibrateCamera()
        {
            return true;
        }

        public bool CalibrateSpectroWhite()
        {
            return true;
        }

        public bool CalibrateSpectroBlack()
        {
            return true;
        }

        public bool CheckCyanMeasurement()
        {
            return true;
        }

        public BYKmacCyanLabReferences GetCyanLabReferences()
        {
            var ret = new BYKmacCyanLabReferences();
            // Every geometry gets the same Lab triple of L 45, a 30, b 0, each in its own array.
            ret.Lab15m = new double[]{45,30,0};
            ret.Lab15p = new double[]{45,30,0};
            ret.Lab25 = new double[]{45,30,0};
            ret.Lab45 = new double[]{45,30,0};
            ret.Lab75 = new double[]{45,30,0};
            ret.Lab110 = new double[]{45,30,0};
            return ret;
        }

        public IQCalFlags GetQCalFlags()
        {
            return new BYKmacQcalFlags
            {
                CameraApprovalDate = DateTime.Now.AddHours(-1),
                SpectroApprovalDate = DateTime.Now.AddHours(-1)
            };
        }

        public bool SetQCalFlags()
        {
            return true;
        }

        public bool SetInstrumentDateTime(DateTime datetime)
        {
            return true;
        }

        public bool GetPinCheckStatus()
        {
            return true;
        }

        public bool SetSoundEnabled(bool enable)
        {
            return true;
        }

        public bool ConfigureOutlierSetting(OutlierSettings setting)
        {
            return true;
        }

        public bool ResetDefaults()
        {
            return true;
        }

        public bool SetSwitchOffTime(int seconds = 0)
        {
            return true;
        }

        public bool SetPinControl(bool enable)
        {
            return true;
        }

        public bool SetDisplayValuesControl(bool enable)
        {
            return true;
        }

        public bool SetInputSampleNameControl(bool enable)
        {
            // The only setter here that throws instead of reporting success.
            throw new NotSupportedException();
        }

        public bool SetAutoFireControl(bool enable)
        {
            return true;
        }

        public bool EnableDisableCameraAngle75(bool enable)
        {
            return true;
        }

        public int GetCatalogNumber()
        {
            return CatalogNr;
        }

        public bool HasPowerLEDForAngle75Installed()
        {
            return false;
        }

        public bool SetMacBethMode(bool enable)
        {
            return true;
        }

        public Dictionary<CameraGeometry, int> GetCameraExposureSettings()
        {
            // Fixed exposure values: 3072 for the 15° and 45° geometries and 2000 for 75°.
            return new Dictionary<CameraGeometry, int>
            {
                { CameraGeometry.GEO15Minus, 3072 },
                { CameraGeometry.GEO15Plus, 3072 },
                { CameraGeometry.A45, 3072 },
                { CameraGeometry.A75, 2000 }
            };
        }

        public Bitmap GetDarkImage()
        {
            // The image methods return null, so callers must cope with having no bitmap.
            return null;
        }

        public Bitmap GetLastImage()
        {
            return null;
        }

        public Bitmap TakeImageForGeometry(CameraGeometry geometry)
        {
            return null;
        }

        public bool TakeAllImages()
        {
            return true;
        }

        public CameraSettings GetCameraFlags()
        {
            return _cameraSettings;
        }

        public TextureData GetTextureData()
        {
            return new TextureData
            {
                TextureAlgorithmVersion = "0.0",
                TextureCameraData = new Dictionary<CameraGeometry, TextureCameraData>(),
                TextureConstants = new double[0]
            };
        }

        public BYKmacOEMTexture GetOEMTextureValues()
        {
            // Does not trigger a measurement; it returns null until one of the measurement methods
            // has run.
            return _nextTexture;
        }

        #endregion

        #region Measurement

        public bool TakeMeasurementColor()
        {
            // Color-only measurement goes through the combined call, so the texture is refreshed
            // as well.
            return TakeMeasurementColorAndTexture();
        }

        public bool TakeMeasurementColorAndTexture()
        {
            // Each call replaces both the measurement pair and the texture with whatever the
            // handler supplies next.
            FakeMeasurementHandler.GetNextMeasurement(ref _nextMeasurement, ref _nextTexture);
            return true;
        }

        public Dictionary<GeometryCode, double[]> GetMeasurementSpectro()
        {
            // Lazy first measurement: reading data before any measurement takes one, and later
            // reads return the same data until a new measurement is taken.
            if (_nextMeasurement.Value == null)
            {
                TakeMeasurementColor();
            }

            return _nextMeasurement.Value;
        }

        public Dictionary<GeometryCode, double[]> GetMeasurementUncorrectedSpectro()
        {
            // No separate uncorrected data exists, so this returns the same dictionary as the
            // corrected call.
            return GetMeasurementSpectro();
        }

        public BYKmacLabValues GetLastMeasurementLabValues()
        {
            if (_nextMeasurement.Value == null)
            {
                TakeMeasurementColor();
            }

            var ret = new BYKmacLabValues();
            // The arrays held for each geometry are assigned directly as Lab values, so the result
            // shares array instances with _nextMeasurement. A geometry missing from the dictionary
            // leaves its Lab field at its default, and codes not listed in the switch are ignored.
            foreach (var measurement in _nextMeasurement.Value)
            {
                switch (measurement.Key)
                {
                    case GeometryCode.GeoMin15:
                        ret.Lab15m = measurement.Value;
                        break;
                    case GeometryCode.GeoPlus15:
                        ret.Lab15p = measurement.Value;
                        break;
                    case GeometryCode.Geo25:
                        ret.Lab25 = measurement.Value;
                        break;
                    case GeometryCode.Geo45:
                        ret.Lab45 = measurement.Value;
                        break;
                    case GeometryCode.Geo75:
                        ret.Lab75 = measurement.Value;
                        break;
                    case GeometryCode.Geo110:
                        ret.Lab110 = measurement.Value;
                        break;
                }
            }

            return ret;
        }

        #endregion

        #region Identification

        public WorkList GetWorkList(string name)
        {
            // Always named "test" and owned by the fake serial number. It holds one record: the
            // key of the current measurement.
            var ret = new WorkList("test", SerialNr);
            if (_nextMeasurement.Value == null)
            {
                // Goes through GetMeasurementSpectro, which takes a measurement when none is held,
                // so the key added below is filled in.
                GetMeasurementSpectro();
            }

            ret.Add(_nextMeasurement.Key);
            return ret;
        }

        public WorkListRecord GetWorkListRecord(uint index)
        {
            if (_nextMeasurement.Value == null)
            {
                GetMeasurementSpectro();
            }

            // Returns the current measurement's record whatever index is passed.
            return _nextMeasurement.Key;
        }

        public int GetWorkListRecordsCount()
        {
            // One record, matching the single record that GetWorkList puts in the list.
            return 1;
        }

        public bool DeleteWorkListRecordByIdentifier(int identifier)
        {
            return true;
        }

        public bool SendWorklist(string worklistName, string[] worklistItems)
        {
            return true;
        }

        public bool DeleteAllWorkListRecords()
        {
            return true;
        }

        #endregion
        
        #region IDisposable Support
        ~BYKmacIFakeDriver()
        {
            // The finalizer path only drops the connection reference, which Dispose does
            // regardless of the flag.
            Dispose(false);
        }

        public void Dispose(bool disposing)
        {
            // The disposing flag does not change the behaviour; a connection is cleared only if
            // one is present.
            if (IsConnected())
            {
                Disconnect();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Disposal has already run here, so the finalizer is suppressed and does not repeat
            // it.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
