/*
 * Builds a MeasurementDataWrapper by serializing GetMeasurementData() to JSON with Newtonsoft and
 * deserializing that text, so fields map by JSON name; a null measurement returns null.
 */
using AN.Serialization.Instruments.Variable;
using Newtonsoft.Json;

namespace AN.InstrumentManager.Common.DataEntities
{
    public static class MeasurementDataWrapperExtensions
    {
        public static MeasurementDataWrapper Create(this AmxMeasurement measurement)
        {
            if (measurement == null)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<MeasurementDataWrapper>(Newtonsoft.Json.JsonConvert.SerializeObject(measurement.GetMeasurementData()));
        }
    }
}
