using System;
using System.Diagnostics;
using Newtonsoft.Json;

namespace AN.Serialization.Measurement
{
    /// <summary>
    /// Reads JSON text either into a given type or into its plain content (a JObject that callers
    /// index by key).
    /// </summary>
    public static class JsonSerializerHelper
    {
        /// <summary>
        /// Returns default when the text does not fit <typeparamref name="T"/>, so callers can try
        /// another reading.
        /// </summary>
        public static T Deserialize<T>(string json, JsonSerializerSettings settings = null)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json, settings);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[AN.Serialization] JsonSerializerHelper.Deserialize<T> failed: " + ex.GetBaseException().Message);
                return default(T);
            }
        }

        public static dynamic DeserializeContent(string json, JsonSerializerSettings settings = null)
        {
            return JsonConvert.DeserializeObject(json, settings);
        }
    }
}
