/*
 * Holds the device-statistics reply, reading msmt_count and cal_count into two int counters; Cmd
 * starts as the statistics word, and ToString prints all three values.
 */
using AN.Drivers.Variable.Enums;
using Newtonsoft.Json;

namespace AN.Drivers.Variable.Commands.CommandData
{
    internal class GetDeviceStatisticsCommandData : BaseCommandData
    {
        public override string Cmd { get; set; } = InstrumentCommandWord.DeviceStatistics;

        [JsonProperty(PropertyName = "msmt_count")]
        public int MeasurementCount { get; set; }

        [JsonProperty(PropertyName = "cal_count")]
        public int CalibrationCount { get; set; }

        public override string ToString()
        {
            return $@"cmd: {Cmd}, measurements: {MeasurementCount}, calibrations: {CalibrationCount}";
        }
    }
}
