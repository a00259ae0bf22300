/*
 * Builds a worklist request for one item by id; id is sent as -1 when not set.
 */
using Newtonsoft.Json;

using AN.Drivers.Variable.Driver;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class WorklistGetItemSendCommandData : WorklistBaseCommandData
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; } = -1;

        public override string ToString()
        {
            return $@"cmd: {Cmd}, Id: {Id}";
        }
    }
}
