/*
 * Carries the reply to the time command, with seconds in current_time and a local-time view used
 * for display.
 */
using System;
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    // Returns number of seconds since 01.01.1970 = Unix time
    internal class GetTimeCommandData : BaseCommandData
    {
        [JsonProperty(PropertyName = "current_time")]
        public int CurrentUnixTime { get; set; }

        /// <summary>
        /// This value is recomputed through UTC into the machine's local zone on every read.
        /// </summary>
        public DateTime CurrentTime => Utils.UnixTimeStampToUtcDateTime(CurrentUnixTime).ToLocalTime();

        public override string ToString()
        {
            return $@"cmd: {Cmd}, current_time: {CurrentUnixTime}({CurrentTime :U})";
        }

        public override string Cmd { get; set; } = "time";
    }
}
