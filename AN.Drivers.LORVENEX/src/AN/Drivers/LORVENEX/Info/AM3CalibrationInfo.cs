using System;

namespace AN.Drivers.LORVENEX.Info
{
    /// <summary>
    /// Provides information about white and black calibration status and cyan check status.
    /// </summary>
    public class AM3CalibrationInfo
    {
        /// <summary>
        /// Gets if instrument is black calibrated.
        /// </summary>
        /// <value>
        ///   <c>true</c> if black calibrated; otherwise, <c>false</c>.
        /// </value>
        public bool BlackCalibrated { get; set; }

        /// <summary>
        /// Gets if instrument is white calibrated.
        /// </summary>
        /// <value>
        ///   <c>true</c> if white calibrated; otherwise, <c>false</c>.
        /// </value>
        public bool WhiteCalibrated { get; set; }

        /// <summary>
        /// Gets if instrument is black and white calibrated.
        /// </summary>
        /// <value>
        ///   <c>true</c> if black and white calibrated; otherwise, <c>false</c>.
        /// </value>
        public bool CalibrationStatus { get; set; }

        /// <summary>
        /// Gets cyan check status.
        /// </summary>
        /// <value>
        ///   <c>true</c> if cyan check was performed otherwise, <c>false</c>.
        /// </value>
        public bool CyanCheckStatus { get; set; }

        /// <summary>
        /// Gets date of last calibration.
        /// </summary>
        /// <value>
        /// The last calibration date.
        /// </value>
        public DateTime LastCalibrationDate { get; set; }

        /// <summary>
        /// Gets date of last cyan check. Value will be <c>DateTime.MinValue</c> if cyan check was not performed.
        /// </summary>
        /// <value>
        /// The last cyan check date or <c>DateTime.MinValue</c>.
        /// </value>
        public DateTime LastCyanCheckDate { get; set; }

        /// <summary>
        /// Gets alarm timeout - elapsed time since the last calibration check in hours.
        /// </summary>
        /// <value>
        /// The calibration check interval.
        /// </value>
        public int CyanCheckInterval { get; set; }

        /// <summary>
        /// Gets calibration check alarm timeout - elapsed time (for example: 10000 1/100 hours = 100 hours).
        /// </summary>
        /// <value>
        /// The calibration interval.
        /// </value>
        public int CalibrationInterval { get; set; }
    }
}
