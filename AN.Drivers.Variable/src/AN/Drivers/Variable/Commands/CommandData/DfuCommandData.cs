using AN.Drivers.Variable.Enums;
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    /// <summary>
    /// A firmware update starts with the image name and size, then sends the image in checksummed
    /// Base64 chunks; the instrument acknowledges each request as it does for downloads.
    /// </summary>
    internal class DfuCommandData : BaseCommandData
    {
        public override string Cmd => InstrumentCommandWord.Dfu;

        [JsonProperty(PropertyName = "image", NullValueHandling = NullValueHandling.Ignore)]
        public string Image { get; set; }

        [JsonProperty(PropertyName = "size", NullValueHandling = NullValueHandling.Ignore)]
        public int? Size { get; set; }

        [JsonProperty(PropertyName = "payload", NullValueHandling = NullValueHandling.Ignore)]
        public string Payload { get; set; }

        [JsonProperty(PropertyName = "checksum", NullValueHandling = NullValueHandling.Ignore)]
        public int? Checksum { get; set; }

        [JsonProperty(PropertyName = "is_last", NullValueHandling = NullValueHandling.Ignore)]
        public int? IsLast { get; set; }

        public override string ToString()
        {
            return $@"cmd: {Cmd}, image: {Image}, size: {Size}, checksum: {Checksum}, is_last: {IsLast}";
        }
    }
}
