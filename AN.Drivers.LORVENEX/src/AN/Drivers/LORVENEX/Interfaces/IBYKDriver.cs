using System;
using System.Collections.Generic;
using System.Drawing;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Info;

namespace AN.Drivers.LORVENEX.Interfaces
{
    // dev note: we simply implement all common methods for all Instruments only
    // more advance features should be implemented in the Respective Instrument Driver Interface
    public interface IBYKDriver : IBaseDriver, IDisposable
    {        
        /// <summary>
        /// When rescan is true the call asks for a fresh enumeration instead of any earlier result.
        /// </summary>
        IEnumerable<BYKConnection> GetInstruments(bool rescan = false);        
        LORVENEXInstrument GetInstrumentInfo();
        LORVENEXVersionInfo GetVersionInfo();
        DateTime GetInstrumentDateTime();
        InstrumentSettings GetInstrumentSettings();        
        BYKmacLEDVoltages GetLEDVoltages();
        double[] GetLEDTemperatures();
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
        
        bool SetInstrumentDateTime(DateTime datetime);
        bool GetPinCheckStatus();
        bool ConfigureOutlierSetting(OutlierSettings setting);
        bool ResetDefaults();  //Restore Factory settings on Sensor Device
        /// <summary>
        /// A value of 0 is the default argument.
        /// </summary>
        bool SetSwitchOffTime(int seconds = 0);   //Automatisches Abschalten nach seconds Sekunden
        bool SetSoundEnabled(bool enable);      //Akustisches Signal beim Auslösen der Spektralmessung aktivieren
        bool SetPinControl(bool enable);        //Pressdruck der Pins prüfen
        bool SetDisplayValuesControl(bool enable);
        bool SetInputSampleNameControl(bool enable);
        bool SetAutoFireControl(bool enable);        
        bool EnableDisableCameraAngle75(bool enable);
        int GetCatalogNumber();
        bool HasPowerLEDForAngle75Installed();
        bool SetMacBethMode(bool enable);

        // --------- little Vision BYKmac specifics --------
        // CameraExposure
        Dictionary<CameraGeometry, int> GetCameraExposureSettings();
        /// <summary>
        /// The camera methods below apply only to instruments with a camera; other instruments have
        /// no matching command codes.
        /// </summary>
        Bitmap GetDarkImage();
        Bitmap GetLastImage();
        Bitmap TakeImageForGeometry(CameraGeometry geometry);
        bool TakeAllImages();        
        CameraSettings GetCameraFlags();
        // Spectro Measurement
        bool TakeMeasurementColor();
        bool TakeMeasurementColorAndTexture();
        /// <summary>
        /// Spectra are keyed by geometry, each holding one array of reflectance values.
        /// </summary>
        Dictionary<GeometryCode, double[]> GetMeasurementSpectro();
        Dictionary<GeometryCode, double[]> GetMeasurementUncorrectedSpectro();
        BYKmacLabValues GetLastMeasurementLabValues();
    }
}
