/*
 * Builds a request carrying a Unix timestamp as timestamp, under the same time command name that
 * GetTimeCommandData uses.
 */
using System;
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class SetTimeCommandData : BaseCommandData
    {
        public override string Cmd => "time";

        [JsonProperty(PropertyName = "timestamp")]
        public long Timestamp { get; set; }

        public DateTime TimeStampAsDateTime => Utils.UnixTimeStampToUtcDateTime(Timestamp).ToLocalTime();

        public override string ToString()
        {
            return $@"cmd: {Cmd}, timeStamp: {Timestamp}({TimeStampAsDateTime :U})";
        }
    }
}
