/*
 * Builds a worklist request that renames the item with the given id; ToString shows only the new
 * name.
 */
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class WorklistUpdateItemNameCommandData : WorklistBaseCommandData
    {
        [JsonProperty(PropertyName = "id")] 
        public int Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        public override string ToString()
        {
            return "cmd: " + Cmd + ", Name: " + Name;
        }
    }
}
