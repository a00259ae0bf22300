/*
 * Extends MeasurementData with extra fields kept in the inherited ExtensionData dictionary instead
 * of backing fields. Each property reads or writes one entry under its own key as a JToken, so
 * values pass through JSON conversion on every get and set. The JsonProperty attributes use
 * DefaultValueHandling.Ignore, so a default value such as null is left out when Json.NET
 * serializes the object. Whether Successfull holds a value decides MeasurementType.
 * IMeasurement.Name is the one member that skips the dictionary and maps to the base class Name.
 */
#region

using System;
using System.Collections.Generic;
using AN.InstrumentManager.Common.Contracts;
using AN.Serialization.Measurement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#endregion

namespace AN.InstrumentManager.Common.DataEntities
{
    /// <summary>
    ///     Represents most important measurement data.
    /// </summary>
    public class MeasurementDataWrapper : MeasurementData, IMeasurement
    {
        /// <summary>
        /// Every getter and setter indexes ExtensionData, so the dictionary must exist before any
        /// property is touched.
        /// </summary>
        public MeasurementDataWrapper()
        {
            ExtensionData = new Dictionary<string, JToken>();
        }

        /// <summary>
        /// Derived and never serialized. For example, setting Successfull to false stores a token,
        /// so the type becomes InstrumentManagerMeasurement; left unset, it stays MeasurementData.
        /// </summary>
        [JsonIgnore]
        public MeasurementTypeEnum MeasurementType
        {
            get
            {
                return Successfull == null ? MeasurementTypeEnum.MeasurementData : MeasurementTypeEnum.InstrumentManagerMeasurement;
            }
        }

        /// <summary>
        /// Stored under the key "Successfull", spelling included, so stored data and the
        /// IMeasurement member keep this key.
        /// </summary>
        [JsonProperty("Successfull", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Successfull
        {
            get { return GetExtensionDataValueOrDefault<bool?>("Successfull"); }
            set { SetExtensionDataValue("Successfull", value); }
        }

        [JsonProperty("CatalogNumber", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string CatalogNumber
        {
            get { return GetExtensionDataValueOrDefault<string>("CatalogNumber"); }
            set { SetExtensionDataValue("CatalogNumber", value); }
        }

        [JsonProperty("Description", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Description
        {
            get { return GetExtensionDataValueOrDefault<string>("Description"); }
            set { SetExtensionDataValue("Description", value); }
        }

        [JsonProperty("SerialNumber", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string SerialNumber
        {
            get { return GetExtensionDataValueOrDefault<string>("SerialNumber"); }
            set { SetExtensionDataValue("SerialNumber", value); }
        }

        [JsonProperty("SurfaceTemperature", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double? SurfaceTemperature
        {
            get { return GetExtensionDataValueOrDefault<double?>("SurfaceTemperature"); }
            set { SetExtensionDataValue("SurfaceTemperature", value); }
        }

        [JsonProperty("CalibrationStatus", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? CalibrationStatus
        {
            get { return GetExtensionDataValueOrDefault<bool?>("CalibrationStatus"); }
            set { SetExtensionDataValue("CalibrationStatus", value); }
        }

        [JsonProperty("ID", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? ID
        {
            get { return GetExtensionDataValueOrDefault<int?>("ID"); }
            set { SetExtensionDataValue("ID", value); }
        }

        [JsonProperty("Guid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Guid? Guid
        {
            get { return GetExtensionDataValueOrDefault<Guid?>("Guid"); }
            set { SetExtensionDataValue("Guid", value); }
        }

        [JsonProperty("TimeStamp", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? TimeStamp
        {
            get { return GetExtensionDataValueOrDefault<DateTime?>("TimeStamp"); }
            set { SetExtensionDataValue("TimeStamp", value); }
        }

        /// <summary>
        /// Write-only: the list is turned into a JToken when set, so later changes to that list are
        /// not seen. It can only be read back from ExtensionData["Reflections"].
        /// </summary>
        [JsonProperty("Reflections", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Reflection> Reflections
        {
            set { SetExtensionDataValue("Reflections", value); }
        }

        /// <summary>
        /// Solid and ProbabilityPercentage are not part of IMeasurement and are reached only
        /// through this class.
        /// </summary>
        [JsonProperty("Solid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Solid
        {
            get { return GetExtensionDataValueOrDefault<bool?>("Solid"); }
            set { SetExtensionDataValue("Solid", value); }
        }

        [JsonProperty("ProbabilityPercentage", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double? ProbabilityPercentage
        {
            get { return GetExtensionDataValueOrDefault<double?>("ProbabilityPercentage"); }
            set { SetExtensionDataValue("ProbabilityPercentage", value); }
        }

        /// <summary>
        /// A missing key returns default(T), which is null for every type used here. A present
        /// token is converted with ToObject&lt;T&gt;, which throws if it cannot fit T.
        /// </summary>
        private T GetExtensionDataValueOrDefault<T>(string key)
        {
            if (!ExtensionData.ContainsKey(key))
            {
                return default(T);
            }

            return ExtensionData[key].ToObject<T>();
        }

        /// <summary>
        /// A null value returns early, so assigning null never removes or clears an entry. For
        /// example, after ID = 5 and then ID = null, ID still reads 5. Any other value replaces the
        /// stored token.
        /// </summary>
        private void SetExtensionDataValue<T>(string key, T value)
        {
            if (value == null)
            {
                return;
            }

            ExtensionData[key] = JToken.FromObject(value);
        }

        #region IMeasurement implementations

        /// <summary>
        /// Explicit so that Name through IMeasurement uses the inherited base.Name and is not
        /// written into ExtensionData.
        /// </summary>
        string IMeasurement.Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }

        #endregion
    }
}
