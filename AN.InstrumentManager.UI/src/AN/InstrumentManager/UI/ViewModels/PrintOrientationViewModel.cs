/*
 * Print orientation that Newtonsoft serializes as "portrait" or "landscape" through
 * StringEnumConverter and the EnumMember values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace AN.InstrumentManager.UI.ViewModels
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PrintOrientationViewModel
    {
        [EnumMember(Value = "portrait")]
        Portrait,
        [EnumMember(Value = "landscape")]
        Landscape
    }
}
