/*
 * Builds a worklist clear request; clear_all defaults to 1, so a new instance sends clear_all 1
 * without further setup.
 */
using Newtonsoft.Json;

using AN.Drivers.Variable.Driver;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class WorklistClearCommandData : WorklistBaseCommandData
    {
        [JsonProperty(PropertyName = "clear_all")] 
        public int ClearAll { get; set; } = 1;

        public override string ToString()
        {
            return $@"cmd: {Cmd}, ClearAll: {ClearAll}";
        }
    }
}
