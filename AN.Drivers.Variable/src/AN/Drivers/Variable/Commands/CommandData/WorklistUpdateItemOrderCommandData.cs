/*
 * Builds a worklist request that moves the item with the given id to a new order; ToString shows
 * only the order.
 */
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class WorklistUpdateItemOrderCommandData : WorklistBaseCommandData
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "order")]
        public int Order { get; set; }

        public override string ToString()
        {
            return $@"cmd: {Cmd}, Order: {Order}";
        }
    }
}
