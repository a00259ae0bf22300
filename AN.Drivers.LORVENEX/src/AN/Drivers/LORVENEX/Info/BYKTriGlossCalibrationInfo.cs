using System;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Info
{
    /// <summary>
    /// Provides calibration status and values for TriGloss device.
    /// </summary>
    public class BYKTriGlossCalibrationInfo
    {
        /// <summary>
        /// Gets the date of last calibration.
        /// </summary>
        public DateTime? LastCalibration { get; internal set; }
        
        /// <summary>
        /// Gets the Gloss20 calibration status.
        /// </summary>
        public BYKTriGlossStatusFlag? Gloss20CalibrationFlag { get; internal set; }

        /// <summary>
        /// Gets the Gloss20 calibration value.
        /// </summary>
        public string Gloss20CalibrationValue { get; internal set; }

        /// <summary>
        /// Gets the Gloss60 calibration status.
        /// </summary>
        public BYKTriGlossStatusFlag? Gloss60CalibrationFlag { get; internal set; }

        /// <summary>
        /// Gets the Gloss60 calibration value.
        /// </summary>
        public string Gloss60CalibrationValue { get; internal set; }

        /// <summary>
        /// Gets the Gloss85 calibration status.
        /// </summary>
        public BYKTriGlossStatusFlag? Gloss85CalibrationFlag { get; internal set; }

        /// <summary>
        /// Gets the Gloss85 calibration value.
        /// </summary>
        public string Gloss85CalibrationValue { get; internal set; }

        /// <summary>
        /// Gets the thickness Fero calibration status.
        /// </summary>
        public BYKTriGlossStatusFlag? ThicknessFeroCalibrationFlag;

        /// <summary>
        /// Gets the thickness Fero calibration value.
        /// </summary>
        public string ThicknessFeroCalibrationValue { get; internal set; }

        /// <summary>
        /// Gets the thickness NonFero calibration status.
        /// </summary>
        public BYKTriGlossStatusFlag? ThicknessNonFeroCalibrationFlag;

        /// <summary>
        /// Gets the thickness NonFero calibration value.
        /// </summary>
        public string ThicknessNonFeroCalibrationValue { get; internal set; }

        /// <summary>
        /// <para>Checks if all three glosses and geometries are calibrated.</para>
        /// <para>Returns <c>true</c> if calibrated, <c>false</c> otherwise.</para>
        /// </summary>
        /// <returns></returns>
        public bool IsCalibrated()
        {
            // Reports calibration for the three gloss geometries only; thickness calibration is
            // checked by the overload below. A flag that is null or Unknown counts as not
            // calibrated.
            return Gloss20CalibrationFlag == BYKTriGlossStatusFlag.OK && Gloss60CalibrationFlag == BYKTriGlossStatusFlag.OK && Gloss85CalibrationFlag == BYKTriGlossStatusFlag.OK;
        }

        /// <summary>
        /// Checks if thickness is calibrated for given thickness mode.
        /// </summary>
        /// <param name="thicknessMode">The thickness mode.</param>
        /// <returns>Returns <c>true</c> if calibrated, <c>false</c> otherwise.</returns>
        public bool IsCalibrated(ThicknessMode thicknessMode)
        {
            // Any mode other than Ferro or NonFerro is reported as not calibrated.
            switch (thicknessMode)
            {
                case ThicknessMode.Ferro:
                    // The thickness flags are public fields rather than properties, so callers can
                    // overwrite them directly.
                    return ThicknessFeroCalibrationFlag == BYKTriGlossStatusFlag.OK;
                case ThicknessMode.NonFerro:
                    return ThicknessNonFeroCalibrationFlag == BYKTriGlossStatusFlag.OK;
                default:
                    return false;
            }
        }
    }
}
