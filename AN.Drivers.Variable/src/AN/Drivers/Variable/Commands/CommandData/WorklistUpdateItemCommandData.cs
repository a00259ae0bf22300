/*
 * Request for changing one worklist item, built on WorklistBaseCommandData. Each optional property
 * is left out of the JSON when null, while an empty string is still sent, so absent and empty
 * differ.
 */
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    /// <summary>
    /// Only the values given are sent and changed.
    /// </summary>
    internal class WorklistUpdateItemCommandData : WorklistBaseCommandData
    {
        /// <summary>
        /// Id is an int with no null handling, so it is always written, 0 included.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "order", NullValueHandling = NullValueHandling.Ignore)]
        public int? Order { get; set; }

        [JsonProperty(PropertyName = "lbl1", NullValueHandling = NullValueHandling.Ignore)]
        public string Label1 { get; set; }

        [JsonProperty(PropertyName = "lbl2", NullValueHandling = NullValueHandling.Ignore)]
        public string Label2 { get; set; }

        public override string ToString()
        {
            return $@"cmd: {Cmd}, Id: {Id}, Name: {Name}, Order: {Order}, Label1: {Label1}, Label2: {Label2}";
        }
    }
}
