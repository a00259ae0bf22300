/*
 * Carries the reply to the lib command, reading the JSON field version as an integer.
 */
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class GetLibraryCommandData : BaseCommandData
    {
        [JsonProperty(PropertyName = "version")]
        public int Version { get; set; }

        public override string ToString()
        {
            return $@"cmd: {Cmd}, Version {Version}";
        }

        public override string Cmd { get; set; } = "lib";
    }
}
