/*
 * Maps the instrument's calibration reply and turns its raw integer fields into UTC times and
 * remaining durations. The three timestamp fields go through Utils.UnixTimeStampToUtcDateTime, and
 * the two due fields are read as minutes.
 */
using System;
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class GetCalibrationInfoCommandData : BaseCommandData
    {
        public override string Cmd { get; set; } = "cal";
        [JsonProperty(PropertyName = "is_valid")]
        public bool IsValid { get; set; }

        [JsonProperty(PropertyName = "mfr_cal")]
        public int ManufacturerCal { get; set; }

        [JsonProperty(PropertyName = "usr_cal")]
        public int UserCal { get; set; }

        [JsonProperty(PropertyName = "vrfy_cal")]
        public int UserVerify { get; set; }

        [JsonProperty(PropertyName = "usr_cal_due")]
        public int UserCalibrationDue { get; set; }

        [JsonProperty(PropertyName = "usr_vrfy_due")]
        public int UserVerifyDue { get; set; }

        /// <summary>
        /// Each of these three properties is recomputed on every read from the stored integer, so
        /// it follows any later change to that field.
        /// </summary>
        public DateTime LastManufacturerCalibrationUtc => Utils.UnixTimeStampToUtcDateTime(ManufacturerCal);
        public DateTime LastCalibrationUtc => Utils.UnixTimeStampToUtcDateTime(UserCal);
        public DateTime LastVerifyUtc => Utils.UnixTimeStampToUtcDateTime(UserVerify);

        /// <summary>
        /// The TimeSpan(hours, minutes, seconds) constructor puts the due value in the minutes
        /// slot, and values over 59 carry into hours; for example, 90 gives 01:30:00.
        /// </summary>
        public TimeSpan UserCalibrationTimeLeft => new TimeSpan(0, UserCalibrationDue, 0);
        public TimeSpan UserVerifyTimeLeft => new TimeSpan(0, UserVerifyDue, 0);
        public override string ToString()
        {
            return $"cmd: {Cmd}, IsValid {IsValid}, Mfr_Cal utc {LastManufacturerCalibrationUtc}, Usr_Cal utc {LastCalibrationUtc}, User Verify utc {LastVerifyUtc}, Usr_Cal_Due: {UserCalibrationTimeLeft}, Usr_vrfy_due: {UserVerifyTimeLeft}";
        }
    }
}
