/*
 * Holds the data of a distributor label, plus small classes for its nested JSON objects, filled by
 * ConvertFromJson.
 */
using Newtonsoft.Json;

namespace AN.InstrumentManager.UI.PrintModels
{
    /// <summary>
    /// The label a distributor sticks on a mixed tin: who mixed what, when, and how much.
    /// </summary>
    internal class DistributorLabel
    {
        public string color { get; set; }
        /// <summary>
        /// colorDescription, colorCodes and batchNumber are nested objects in the JSON, each mapped
        /// to its own small class below.
        /// </summary>
        public ColorDescription colorDescription { get; set; }
        public ColorCodes colorCodes { get; set; }
        public MixedBy mixedBy { get; set; }
        public FormulaVersion formulaVersion { get; set; }
        public ProductLine productline { get; set; }
        public BatchNumber batchNumber { get; set; }
        public string layer { get; set; }
        public int layerNumber { get; set; }
        public string primer { get; set; }
        public ComponentWeight totalPouredLiters { get; set; }
        public PriceGroup priceGroup { get; set; }
        public ImVersion imVersion { get; set; }

        public static DistributorLabel ConvertFromJson(string json)
        {
            // Json.NET matches keys to these lowercase properties case-insensitively by default. A
            // missing key leaves its property null, or 0 for layerNumber.
            return JsonConvert.DeserializeObject<DistributorLabel>(json);
        }
    }

    internal class ColorDescription
    {
        public string description { get; set; }
    }

    internal class ColorCodes
    {
        public string[] codes { get; set; }
    }

    internal class BatchNumber
    {
        public string name { get; set; }
        public string number { get; set; }
    }
}
