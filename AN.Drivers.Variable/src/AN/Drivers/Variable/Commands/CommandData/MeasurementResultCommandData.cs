/*
 * Maps one measurement reply to typed fields, renaming angle_txt, msg and is_last, and exposes the
 * raw stage number as a MeasurementStage.
 */
using Newtonsoft.Json;

using AN.Drivers.Variable.Enums;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class MeasurementResultCommandData : BaseCommandData
    {
        public int Stage { get; set; }
        public int Status { get; set; }
        public int Angle { get; set; }
        
        [JsonProperty(PropertyName = "angle_txt")]
        public string AngleText { get; set; }

        [JsonProperty(PropertyName = "msg")] 
        public string Message { get; set; }
        
        [JsonProperty(PropertyName = "is_last")]
        public bool IsLast { get; set; }

        /// <summary>
        /// This is a plain cast: values outside 1 to 4 still convert to an unnamed enum value, and
        /// ToString then prints the number.
        /// </summary>
        public MeasurementStage MeasurementStage => (MeasurementStage)Stage;

        public override string ToString()
        {
            return $@"cmd: {Cmd}, Stage: {Stage}({MeasurementStage}), Status: {Status}, Angle: {Angle}, Angle_txt: {AngleText}, Message: {Message}";
        }
    }
}
