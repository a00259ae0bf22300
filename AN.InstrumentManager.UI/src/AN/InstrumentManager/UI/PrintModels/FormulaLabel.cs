/*
 * Holds the data of a formula label, filled from JSON by ConvertFromJson. Unlike the distributor
 * label, it keeps the colour description and codes as plain values.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AN.InstrumentManager.UI.PrintModels
{
    /// <summary>
    /// The label of a formula: the toner weights of one layer of a colour.
    /// </summary>
    internal class FormulaLabel
    {
        public string color { get; set; }
        public string colorDescription { get; set; }
        public string productline { get; set; }
        public string[] codes { get; set; }
        public string original { get; set; }
        /// <summary>
        /// A missing date key leaves DateTime's default value, since the property cannot be null.
        /// </summary>
        public DateTime formulaDate { get; set; }
        public float amount { get; set; }
        public string unit { get; set; }
        public List<ComponentWeight> tonerWeights { get; set; }
        public ComponentWeight total { get; set; }
        public string layer { get; set; }
        public int layerNumber { get; set; }
        public bool isPrimer { get; set; }
        public string primer { get; set; }
        public bool showPrice { get; set; }
        public string priceGroup { get; set; }
        public bool showLayerPrice { get; set; }
        public Price layerPrice { get; set; }

        public static FormulaLabel ConvertFromJson(string json)
        {
            // Keys absent from the JSON leave defaults: null strings, lists and objects, 0 for
            // amount and layerNumber, and false for the flags.
            return JsonConvert.DeserializeObject<FormulaLabel>(json);
        }
    }
}
