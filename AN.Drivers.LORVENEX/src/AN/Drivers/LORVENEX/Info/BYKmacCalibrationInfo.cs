/*
 * Calibration state as plain settable fields: four calibration flags, the dates of the last white,
 * camera and cyan checks, and the interval and two temperatures of that cyan check.
 */
#pragma warning disable 1591    // Missing XML comments warning
using System;

namespace AN.Drivers.LORVENEX.Info
{
    public class BYKmacCalibrationInfo
    {
        public bool PinsCalibrated { get; set; }

        public bool BlackCalibrated { get; set; }

        public bool WhiteCalibrated { get; set; }

        public bool CameraCalibrated { get; set; }

        /// <summary>
        /// All three DateTime fields stay DateTime.MinValue until assigned; nothing here records
        /// whether they were filled.
        /// </summary>
        public DateTime LastWhiteCalibrationDate { get; set; }

        public DateTime LastCameraCalibrationDate { get; set; }

        public DateTime LastCyanCheckDate { get; set; }

        public int CyanCheckInterval { get; set; }

        public double LastCyanCheckSurfaceTemperature { get; set; }

        public double LastCyanCheckUnitTemperature { get; set; }
    }
}
