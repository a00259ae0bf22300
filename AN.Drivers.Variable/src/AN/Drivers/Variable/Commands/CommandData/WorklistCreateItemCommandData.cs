/*
 * Builds a worklist request that adds an item by name. The two labels are left out of the JSON
 * when null, but name is always sent, even when it is null.
 */
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class WorklistCreateItemCommandData : WorklistBaseCommandData
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "lbl1", NullValueHandling = NullValueHandling.Ignore)]
        public string Label1 { get; set; }

        [JsonProperty(PropertyName = "lbl2", NullValueHandling = NullValueHandling.Ignore)]
        public string Label2 { get; set; }

        public override string ToString()
        {
            return "cmd: " + Cmd + ", Name: " + Name + ", Label1: " + Label1 + ", Label2: " + Label2;
        }
    }
}
