/*
 * Holds the full worklist reply: a count plus a list of items, each with a name, two labels, an
 * id, an order and has_msmt.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using AN.Drivers.Variable.Driver;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class WorklistGetCommandData : WorklistBaseCommandData
    {
        public class WorklistItem
        {
            public string Name { get; set; }

            [JsonProperty(PropertyName = "lbl1")]
            public string Label1 { get; set; }

            [JsonProperty(PropertyName = "lbl2")]
            public string Label2 { get; set; }

            public int Id { get; set; }

            public int Order { get; set; }

            [JsonProperty(PropertyName = "has_msmt")]
            public int HasMeasurement { get; set; }
        }

        /// <summary>
        /// Count is kept as sent and is not checked against Items; Items stays null if the reply
        /// lacks it.
        /// </summary>
        public int Count { get; set; }
        public List<WorklistItem> Items { get; set; }

        public override string ToString()
        {
            return $@"cmd: {Cmd}, count: {Count}";
        }
    }
}
