/*
 * Holds the data of a commercial product mix label, filled from JSON by ConvertFromJson.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AN.InstrumentManager.UI.PrintModels
{
    /// <summary>
    /// The mix label of a commercial product: the component weights poured for one mix.
    /// </summary>
    internal class CommercialProductMixLabel
    {
        public string description { get; set; }
        public string mix { get; set; }
        public string mixNumber { get; set; }
        public string[] WorkOrderNumbers { get; set; }
        public float amount { get; set; }
        public string unit { get; set; }
        public List<ComponentWeight> componentPoured { get; set; }
        public ComponentWeight totalPoured { get; set; }
        public bool showPrice { get; set; }
        public Price price { get; set; }

        public static CommercialProductMixLabel ConvertFromJson(string json)
        {
            // Json.NET matches keys to properties case-insensitively by default, so
            // WorkOrderNumbers takes its key in any case. Missing keys leave defaults, such as 0
            // for amount and false for showPrice.
            return JsonConvert.DeserializeObject<CommercialProductMixLabel>(json);
        }
    }
}
