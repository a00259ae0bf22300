using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Interfaces;

namespace AN.Drivers.Variable.Info
{
    /// <summary>
    /// Usage counters from a "dev_stats" reply. Without a reply (a failed command) all are 0.
    /// </summary>
    internal class AMXDeviceStatistics : IVariableDeviceStatistics
    {
        public int MeasurementCount { get; }
        public int CalibrationCount { get; }

        public AMXDeviceStatistics(GetDeviceStatisticsCommandData statistics)
        {
            MeasurementCount = statistics?.MeasurementCount ?? 0;
            CalibrationCount = statistics?.CalibrationCount ?? 0;
        }
    }
}
