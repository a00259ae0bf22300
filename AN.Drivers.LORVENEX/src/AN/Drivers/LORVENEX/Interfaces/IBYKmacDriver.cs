/*
 * Declares the operations a client uses to work with one instrument. These cover finding and
 * connecting to instruments, reading information, settings, temperatures and calibration state,
 * running calibrations and measurements, fetching spectral and image data, and changing device
 * options. Three events are declared for command execution starting, failing and finishing. Most
 * actions return a bool, while queries return info objects, arrays, dictionaries keyed by
 * geometry, or bitmaps.
 */
using System.Collections.Generic;
using System.Drawing;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Info;

namespace AN.Drivers.LORVENEX.Interfaces
{
    public interface IBYKmacDriver {
        event InstrumentConnectionHandler CommandExecutionStarted;
        event InstrumentConnectionHandler CommandExecutionFailed;
        event InstrumentConnectionHandler CommandExecutionFinished;

        /// <summary>
        /// Returns connection objects of the same type that Connect accepts. The rescan parameter
        /// is false when omitted.
        /// </summary>
        IEnumerable<BYKConnection> GetInstruments(bool rescan = false);
        BYKmacInstrument GetInstrumentInfo();
        BYKmacVersionInfo GetVersionInfo();
        System.DateTime GetInstrumentDateTime();
        InstrumentSettings GetInstrumentSettings();
        BYKmacLEDVoltages GetLEDVoltages();
        double [] GetLEDTemperatures();
        TextureData GetTextureData();
        double GetSurfaceTemperatureActual();
        double GetUnitTemperatureActual();
        double GetUnitTemperatureLastMeasurement();
        double GetSurfaceTemperatureLastMeasurement();
        BYKmacCalibrationInfo GetCalibrationInfo();
        bool CalibratePins();
        bool CalibrateCamera();
        bool CalibrateSpectroWhite();
        bool CalibrateSpectroBlack();
        bool CheckCyanMeasurement();
        BYKmacCyanLabReferences GetCyanLabReferences();
        IQCalFlags GetQCalFlags();
        bool SetQCalFlags();
        bool SetInstrumentDateTime(System.DateTime datetime);
        bool GetPinCheckStatus();
        bool ConfigureOutlierSetting(OutlierSettings setting);
        bool ResetDefaults();
        /// <summary>
        /// The seconds parameter is 0 when omitted.
        /// </summary>
        bool SetSwitchOffTime(int seconds = 0);
        bool SetSoundEnabled(bool enable);
        bool SetPinControl(bool enable);
        bool SetDisplayValuesControl(bool enable);
        bool SetInputSampleNameControl(bool enable);
        bool SetAutoFireControl(bool enable);
        bool EnableDisableCameraAngle75(bool enable);
        int GetCatalogNumber();
        bool HasPowerLEDForAngle75Installed();
        bool SetMacBethMode(bool enable);
        Dictionary<CameraGeometry, int> GetCameraExposureSettings();
        Bitmap GetDarkImage();
        Bitmap GetLastImage();
        Bitmap TakeImageForGeometry(CameraGeometry geometry);
        bool TakeAllImages();
        CameraSettings GetCameraFlags();
        bool TakeMeasurementColor();
        bool TakeMeasurementColorAndTexture();
        Dictionary<GeometryCode, double[]> GetMeasurementSpectro();
        Dictionary<GeometryCode, double[]> GetMeasurementUncorrectedSpectro();
        BYKmacLabValues GetLastMeasurementLabValues();
        string NativeDriver { get; }
        System.Version NativeVersion { get; }
        BYKConnection CurrentConnection { get; }
        BYKConnection GetInstrumentBySerialNumber(int serialNumber);
        /// <summary>
        /// Accepts a BYKConnection of the kind returned by GetInstruments or
        /// GetInstrumentBySerialNumber. The same type is exposed afterwards through
        /// CurrentConnection.
        /// </summary>
        void Connect(BYKConnection connection);
        void Disconnect();
        bool IsConnected();
        /// <summary>
        /// The interface does not extend IDisposable, so a variable typed as IBYKmacDriver cannot
        /// be used in a using statement, even though both Dispose overloads are public members
        /// here.
        /// </summary>
        void Dispose(bool disposing);
        void Dispose();
    }
}
