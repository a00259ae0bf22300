/*
 * Builds a worklist request that sends a list of item names as names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class WorklistSetCommandData : WorklistBaseCommandData
    {
        [JsonProperty(PropertyName = "names")]
        public IEnumerable<string> Names { get; set; }

        public override string ToString()
        {
            // A null Names makes string.Join throw here.
            return "cmd: " + Cmd + ", Names: " + string.Join(", ", Names);
        }
    }
}
