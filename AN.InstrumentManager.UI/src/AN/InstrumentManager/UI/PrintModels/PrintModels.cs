/*
 * Data models for print labels. MixLabel and MixLiteLabel are built only through their
 * ConvertFromJson methods, which read fields from a parsed JSON object; most of their setters are
 * private. The other classes are plain carriers, and the lowercase property names are used exactly
 * as written.
 */
using AN.InstrumentManager.UI.PrintModels.DataStructs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AN.InstrumentManager.UI.PrintModels
{
    public class FormulaVersion
    {
        #region Public Properties

        public string name { get; set; }
        public DateTime formulaVersionDate { get; set; }

        #endregion Public Properties
    }

    public class ImVersion
    {
        #region Public Properties

        public string name { get; set; }

        #endregion Public Properties
    }

    public class MixedBy
    {
        #region Public Properties

        public string name { get; set; }
        public string shopName { get; set; }
        public DateTime mixedAt { get; set; }

        #endregion Public Properties
    }

    internal class MixLabel
    {
        #region Public Properties

        /// <summary>
        /// Properties with private setters are assigned only inside ConvertFromJson.
        /// </summary>
        public string color { get; private set; }

        public string productline { get; private set; }

        public string measurementName { get; private set; }
        public string mixOriginName { get; set; }
        public string[] codes { get; private set; }
        public string mix { get; private set; }
        public string batchNumber { get; private set; }

        public DateTime mixDate { get; private set; }
        public float amount { get; private set; }
        public string unit { get; private set; }
        public string layer { get; private set; }
        public int layerNumber { get; private set; }
        public List<ComponentWeight> tonerPoured { get; private set; }
        public ComponentWeight totalPoured { get; private set; }
        public bool isPrimer { get; private set; }
        public string primer { get; private set; }
        public bool showLayerPrice { get; private set; }
        public Price layerPrice { get; private set; }
        public string[] WorkOrderNumbers { get; set; }
        public ImVersion imVersion { get; set; }

        public bool IsOptimized { get; internal set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Parses the label JSON and copies each field. The tonerPoured and codes arrays and the
        /// workOrderNumbers property must be present, because enumerating or calling Select on a
        /// missing token fails.
        /// </summary>
        public static MixLabel ConvertFromJson(string json)
        {
            var jsonObject = JObject.Parse(json);

            var tonerPourAmounts = new List<ComponentWeight>();
            foreach (var tonerPour in jsonObject.Value<JToken>("tonerPoured"))
            {
                // Each toner entry maps the JSON key toner to name and also carries a description.
                tonerPourAmounts.Add(new ComponentWeight
                {
                    name = tonerPour.Value<string>("toner"),
                    unit = tonerPour.Value<string>("unit"),
                    weight = tonerPour.Value<float>("weight"),
                    description = tonerPour.Value<string>("description")
                });
            }

            // Unlike the toner entries, the total reads no description.
            var totalPoured = new ComponentWeight
            {
                name = jsonObject.Value<JToken>("totalPoured").Value<string>("toner"),
                unit = jsonObject.Value<JToken>("totalPoured").Value<string>("unit"),
                weight = jsonObject.Value<JToken>("totalPoured").Value<float>("weight")
            };

            var codes = new List<string>();
            foreach (var code in jsonObject.Value<JToken>("codes"))
            {
                codes.Add(code.Value<string>());
            }

            string mixDate = jsonObject.Value<string>("mixDate");

            // Read as nullable, so a missing or null value can be told apart from zero.
            float? layerPriceValue = jsonObject.Value<JToken>("layerPrice").Value<float?>("value");

            // A missing value becomes 0 here. The flag below keeps that 0 from being shown as a
            // price.
            Price layerPrice = new Price()
            {
                value = layerPriceValue.GetValueOrDefault(),
                label = jsonObject.Value<JToken>("layerPrice").Value<string>("label")
            };

            var imVersion =
                    new ImVersion()
                    {
                        name = jsonObject.Value<JToken>("imVersion").Value<string>("name")
                    };

            // isOptimized is optional and stays false when the key is absent.
            bool isOptimized = false;
            if (jsonObject.TryGetValue("isOptimized", out JToken value))
            {
                isOptimized = (bool)value;
            }

            var mixLabel = new MixLabel
            {
                color = jsonObject.Value<string>("color"),
                productline = jsonObject.Value<string>("productline"),
                measurementName = jsonObject.Value<string>("measurementName"),
                mixOriginName = jsonObject.Value<string>("mixOriginName"),
                codes = codes.ToArray(),
                amount = jsonObject.Value<float>("amount"),
                unit = jsonObject.Value<string>("unit"),
                tonerPoured = tonerPourAmounts,
                totalPoured = totalPoured,
                mix = jsonObject.Value<string>("mix"),
                batchNumber = jsonObject.Value<string>("batchNumber"),
                mixDate = DateTime.ParseExact(mixDate, "MM/dd/yyyy HH:mm:ss", new System.Globalization.DateTimeFormatInfo()),
                layerNumber = jsonObject.Value<int>("layerNumber"),
                layer = jsonObject.Value<string>("layer"),
                isPrimer = jsonObject.Value<bool>("isPrimer"),
                showLayerPrice = jsonObject.Value<bool>("showLayerPrice") && layerPriceValue.HasValue,
                layerPrice = layerPrice,
                WorkOrderNumbers = jsonObject["workOrderNumbers"].Select(x => (string)x).ToArray(),
                imVersion = imVersion,
                IsOptimized = isOptimized
            };

            // primer is read only for primer labels and stays null otherwise.
            if (mixLabel.isPrimer)
            {
                mixLabel.primer = jsonObject.Value<string>("primer");
            }

            return mixLabel;
        }

        #endregion Public Methods
    }

    internal class MixLiteLabel
    {
        #region Public Properties

        public string color { get; private set; }
        public string[] codes { get; private set; }
        public string mix { get; private set; }
        public string batchNumber { get; private set; }
        public string[] WorkOrderNumbers { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Reads only color, mix, batch number, codes and work order numbers. As in MixLabel, codes
        /// and workOrderNumbers must be present.
        /// </summary>
        public static MixLiteLabel ConvertFromJson(string json)
        {
            var jsonObject = JObject.Parse(json);

            var codes = new List<string>();
            foreach (var code in jsonObject.Value<JToken>("codes"))
            {
                codes.Add(code.Value<string>());
            }

            return new MixLiteLabel
            {
                color = jsonObject.Value<string>("color"),
                mix = jsonObject.Value<string>("mix"),
                batchNumber = jsonObject.Value<string>("batchNumber"),
                codes = codes.ToArray(),
                WorkOrderNumbers = jsonObject["workOrderNumbers"].Select(x => (string)x).ToArray()
            };
        }

        #endregion Public Methods
    }

    /// <summary>
    /// Holds a layer price with its label. A missing value arrives here as 0.
    /// </summary>
    internal class Price
    {
        public string label { get; set; }

        public float value { get; set; }
    }

    public class PriceGroup
    {
        #region Public Properties

        public string name { get; set; }
        public string group { get; set; }

        #endregion Public Properties
    }

    public class ProductLine
    {
        #region Public Properties

        public string name { get; set; }
        public string productLine { get; set; }

        #endregion Public Properties
    }

    /// <summary>
    /// Combines a UFI string with the labeled structs and a set of UFI rules, each rule giving a
    /// code and its weight percentage.
    /// </summary>
    internal class UfiLabel
    {
        #region Public Properties

        public string Ufi { get; set; }
        public LabeledValue Mix { get; set; }
        public string LayerName { get; set; }
        public LabeledValue Layer { get; set; }
        public LabeledAmount TotalAmount { get; set; }
        public IEnumerable<UfiRule> UfiRules { get; set; }
        public ImVersion ImVersion { get; set; }

        #endregion Public Properties
    }
}
