using System.Collections.Generic;
using Newtonsoft.Json;

namespace AN.InstrumentManager.UI.PrintModels
{
    /// <summary>
    /// The formula label of a commercial product: its component weights for an amount.
    /// </summary>
    internal class CommercialProductFormulaLabel
    {
        public string description { get; set; }
        public float amount { get; set; }
        public string unit { get; set; }
        public List<ComponentWeight> componentWeights { get; set; }
        public ComponentWeight total { get; set; }
        public bool showPrice { get; set; }
        public Price price { get; set; }

        public static CommercialProductFormulaLabel ConvertFromJson(string json)
        {
            return JsonConvert.DeserializeObject<CommercialProductFormulaLabel>(json);
        }
    }
}
