using AN.Drivers.Variable.Enums;
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    /// <summary>
    /// Builds the download request; the worklist download command sets Last and Histogram to 0 and
    /// uses an Id of 0 when no single item is requested.
    /// </summary>
    internal class DownloadSendCommandData : BaseCommandData
    {
        [JsonProperty(PropertyName = "last")]
        public int Last { get; set; } = 1;

        /// <summary>
        /// Getter-only override, so the command name stays "download" whatever a caller tries to
        /// assign.
        /// </summary>
        public override string Cmd => "download";

        [JsonProperty(PropertyName = "dl_type")]
        public DownloadType DownloadType { get; set; }

        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "histo")]
        public int Histogram { get; set; }

        public override string ToString()
        {
            return $"cmd: {Cmd}, Last: {Last}, DownloadType: {DownloadType}, Id: {Id}, Histogram: {Histogram}";
        }
    }
}
