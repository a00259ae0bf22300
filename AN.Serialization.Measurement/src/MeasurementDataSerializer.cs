using Newtonsoft.Json;

namespace AN.Serialization.Measurement
{
    /// <summary>
    /// Writes a <see cref="MeasurementData"/> as JSON; empty sections are left out.
    /// </summary>
    public static class MeasurementDataSerializer
    {
        public static string Serialize(MeasurementData measurementData)
        {
            return JsonConvert.SerializeObject(measurementData, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
