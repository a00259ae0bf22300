/*
 * Command words for the JSON command protocol. Read compares a reply's Cmd against Error, and
 * AllWordsToSend lists the other words.
 */
namespace AN.Drivers.Variable.Enums
{
    internal static class InstrumentCommandWord
    {
        /// <summary>
        /// Marks a reply as an error report rather than a normal answer.
        /// </summary>
        public const string Error = "error";
        public const string GetSerial = "ser";
        public const string GetFirmwareVersion = "fw_ver";
        public const string GetBattery = "batt";
        public const string Time = "time";
        public const string KeepAlive = "keepalive";
        public const string Measure = "measure";
        public const string Download = "download";
        public const string DownloadChunk = "download_chunk";
        public const string GetMeasurements = "get_measurements";
        public const string RemoveMeasurements = "rm_measurements";
        public const string Capture = "capture";
        public const string Worklist = "worklist";    
        public const string GetCalibrationInfo = "cal";
        public const string GetDeviceInfo = "dev_info";
        public const string GetModel = "model";
        public const string GetLibrary = "lib";
        public const string Settings = "settings";
        public const string DeviceStatistics = "dev_stats";
        public const string DeviceType = "dev_type";
        public const string ContactInfo = "contact";
        public const string Diagnostics = "diag";
        public const string Dfu = "dfu";

        /// <summary>
        /// Holds every constant except Error. A new command word must be added both as a constant
        /// and here.
        /// </summary>
        public static readonly string[] AllWordsToSend =
        {
            GetSerial, GetFirmwareVersion, GetBattery, Time, KeepAlive, Measure, Download, DownloadChunk, GetMeasurements, RemoveMeasurements,Capture, Worklist, GetDeviceInfo,GetCalibrationInfo,GetModel, GetLibrary, Settings,
            DeviceStatistics, DeviceType, ContactInfo, Diagnostics, Dfu
        };
    }
  }
