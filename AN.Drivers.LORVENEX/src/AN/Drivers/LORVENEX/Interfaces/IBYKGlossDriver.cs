using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Info;
using System.Collections.Generic;

namespace AN.Drivers.LORVENEX.Interfaces
{
    // ReSharper disable once InconsistentNaming
    public interface IBYKGlossDriver
    {
        #region Calibration
        /// <summary>
        /// Gets the Calibration status of 
        /// </summary>
        BYKTriGlossCalibrationInfo GetCalibrationInfo();

        /// <summary>
        /// Performs Gloss Calibration
        /// </summary>
        bool Calibrate();

        /// <summary>
        /// Performs Calibration on Thickness Hardware
        /// Do not know what it means physically.
        /// </summary>
        bool CalibrateThickness(ThicknessMode thicknessMode, CalibrationThicknessMode calibrationThicknessMode);
        #endregion

        /// <summary>
        /// Reset the instrument to facorty Settings
        /// </summary>
        void Reset();

        /// <summary>
        /// Retrieves the Instrument Configuration Information.
        /// like Reading Modes - G20, G60, G85, G20-G60-G85
        /// </summary>
        LORVENEXInstrument GetInstrumentInfo();


        /// <summary>
        /// When rescan is true the call asks for a fresh enumeration instead of any earlier result.
        /// </summary>
        IEnumerable<BYKConnection> GetInstruments(bool rescan = false);


        /// <summary>
        /// This reads back stored results without triggering a new measurement.
        /// </summary>
        BYKTriGlossValues GetLastMeasurementValues();

        /// <summary>
        /// Tell the Instrument to send Gloss Measurements to Host Computer
        /// </summary>
        bool TakeMeasurementGloss();

        /// <summary>
        /// Tell the Instrument to send Measurement Results to Host Computer
        /// </summary>
        bool TakeMeasurementThickness(ThicknessMode thicknessMode);

        /// <summary>
        /// Unlike the other setters, SetBeeper reports no success value.
        /// </summary>
        void SetBeeper(bool enable);

        #region Combined Functions
        /// <summary>
        /// The combined functions pair a trigger with a read of the values, so the caller gets
        /// results in one call.
        /// </summary>
        BYKTriGlossValues MeasureGloss();

        BYKTriGlossValues MeasureThickness(ThicknessMode thicknessMode);

        /// <summary>
        /// The overload without a parameter takes no thickness mode.
        /// </summary>
        BYKTriGlossValues Measure(ThicknessMode thicknessMode);

        BYKTriGlossValues Measure();
        #endregion


        /// <summary>
        /// This is a raw string passthrough to the instrument; its format is up to the caller.
        /// </summary>
        string SendCommand(string command);
    }
}
