/*
 * Holds one chunk of a download reply. The download command checks Payload against Checksum,
 * appends the decoded Base64 bytes, builds a record when chunk_end is 1, and stops when is_last is
 * also 1.
 */
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    /// <summary>
    /// Reply from an download command
    /// </summary>
    internal class DownloadResultCommandData : BaseCommandData
    {
        /// <summary>
        /// Payload and Checksum have no JsonProperty, so Newtonsoft matches them by name, ignoring
        /// case by default.
        /// </summary>
        public string Payload { get; set; }
        public int Checksum { get; set; }
        [JsonProperty(PropertyName = "chunk_end")]
        public int IsChunkEnd { get; set; }
        [JsonProperty(PropertyName = "is_last")]
        public int IsLast { get; set; }
        [JsonProperty(PropertyName = "is_worklist_item")]
        public int IsWorklistItem { get; set; }

        public override string ToString()
        {
            return $"cmd: {Cmd}, hunkEnd: {IsChunkEnd}, IsLast: {IsLast}, Payload: {Payload}";
        }
    }
}
