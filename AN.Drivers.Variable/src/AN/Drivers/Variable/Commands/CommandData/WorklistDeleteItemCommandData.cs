/*
 * Builds a worklist request with an integer delete field, which is sent as 0 when left unset.
 */
using Newtonsoft.Json;

using AN.Drivers.Variable.Driver;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class WorklistDeleteItemCommandData : WorklistBaseCommandData
    {
        [JsonProperty(PropertyName = "delete")]
        public int Delete { get; set; }

        public override string ToString()
        {
            return $@"cmd: {Cmd}, Delete: {Delete}";
        }
    }
}
