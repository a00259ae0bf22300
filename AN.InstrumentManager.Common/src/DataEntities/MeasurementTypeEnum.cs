/*
 * Measurement kinds, written to JSON as their names through StringEnumConverter; each EnumMember
 * value repeats its name.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace AN.InstrumentManager.Common.DataEntities
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MeasurementTypeEnum
    {
        [EnumMember(Value = "InstrumentManagerMeasurement")]
        InstrumentManagerMeasurement,

        [EnumMember(Value = "MeasurementData")]
        MeasurementData
    }
}
