/*
 * Holds device settings for the settings command. Each field is optional and is left out of the
 * JSON when null, so a request carries only the settings that were set.
 */
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class SettingsCommandData : BaseCommandData
    {
        [JsonProperty(PropertyName = "wli_key1", NullValueHandling = NullValueHandling.Ignore)]
        public string WorklistItemKey1 { get; set; }

        [JsonProperty(PropertyName = "wli_key2", NullValueHandling = NullValueHandling.Ignore)]
        public string WorklistItemKey2 { get; set; }

        [JsonProperty(PropertyName = "usr_cal_limit", NullValueHandling = NullValueHandling.Ignore)]
        public int? UserCalibrationLimit { get; set; }

        [JsonProperty(PropertyName = "usr_vrfy_limit", NullValueHandling = NullValueHandling.Ignore)]
        public int? UserVerificationLimit { get; set; }

        [JsonProperty(PropertyName = "silent", NullValueHandling = NullValueHandling.Ignore)]
        public bool? SilentMode { get; set; }

        [JsonProperty(PropertyName = "no_strict", NullValueHandling = NullValueHandling.Ignore)]
        public bool? ForceNoStrictMode { get; set; }

        [JsonProperty(PropertyName = "scan_on_contact", NullValueHandling = NullValueHandling.Ignore)]
        public bool? ScanOnContact { get; set; }

        /// <summary>
        /// The three flag settings are not included in this text.
        /// </summary>
        public override string ToString()
        {
            return $@"cmd: {Cmd}, Key1: {WorklistItemKey1}, Key2: {WorklistItemKey2}, user_cal_limit: {UserCalibrationLimit}, user_verify_limit: {UserVerificationLimit}";
        }

        public override string Cmd { get; set; } = "settings";
    }
}
