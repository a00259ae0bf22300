/*
 * Copies the calibration reply into read-only properties once; IsCalibrated and ToString then read
 * only those copies.
 */
using System;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Interfaces;

namespace AN.Drivers.Variable.Info
{
    /// <summary>
    /// Calibration state from a "cal" reply (alone or inside dev_info). Without a reply (a failed
    /// command) the instrument counts as not calibrated.
    /// </summary>
    internal class CalibrationStatus : IVariableCalibrationStatus
    {
        public bool IsValid { get; }
        public DateTime ManufacturerLastCalibration { get; }
        public DateTime LastCalibration { get; }
        public DateTime LastGreenCheck { get; }
        public TimeSpan UserCalibrationTimeLeft { get; }
        public TimeSpan UserGreenCheckTimeLeft { get; }

        public CalibrationStatus(GetCalibrationInfoCommandData calibrationInfo)
        {
            if (calibrationInfo == null)
            {
                // On null every property keeps its default: IsValid false, all dates
                // DateTime.MinValue and both time-left values TimeSpan.Zero.
                return;
            }
            IsValid = calibrationInfo.IsValid;
            ManufacturerLastCalibration = calibrationInfo.LastManufacturerCalibrationUtc;
            LastCalibration = calibrationInfo.LastCalibrationUtc;
            LastGreenCheck = calibrationInfo.LastVerifyUtc;
            UserCalibrationTimeLeft = calibrationInfo.UserCalibrationTimeLeft;
            UserGreenCheckTimeLeft = calibrationInfo.UserVerifyTimeLeft;
        }

        public bool IsCalibrated()
        {
            // Only the validity flag decides. The dates and the time left are not consulted, so
            // zero time left with IsValid true still counts as calibrated.
            return IsValid;
        }

        public override string ToString()
        {
            // The manufacturer date and the green-check time left are not printed, and the u
            // format writes the dates without converting them to UTC.
            return $"valid: {IsValid}, last calibration: {LastCalibration:u}, last green check: {LastGreenCheck:u}, calibration due in {UserCalibrationTimeLeft}";
        }
    }
}
