/*
 * Builds the measure request, sending the measurement type as m_type and the worklist item id as
 * id.
 */
using Newtonsoft.Json;

using AN.Drivers.Variable.Enums;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class MeasurementSendCommandData : BaseCommandData
    {
        /// <summary>
        /// Cmd is expression-bodied, so it always returns measure.
        /// </summary>
        public override string Cmd => "measure";

        [JsonProperty(PropertyName = "m_type")]
        public MeasurementType MeasurementType { get; set; }

        [JsonProperty(PropertyName = "id")]
        public int WorklistItemId { get; set; }

        /// <summary>
        /// Sets the item id to 0.
        /// </summary>
        public MeasurementSendCommandData(MeasurementType measurementType) : this(measurementType, 0) { }

        public MeasurementSendCommandData(MeasurementType measurementType, int worklistItemId)
        {
            MeasurementType = measurementType;
            WorklistItemId = worklistItemId;
        }

        public override string ToString()
        {
            return $@"cmd: {Cmd}, Type: {MeasurementType}, Id: {WorklistItemId}";
        }
    }
}
