/*
 * Read-only counts of the measurements and calibrations an instrument reports.
 */
namespace AN.Drivers.Variable.Interfaces
{
    public interface IVariableDeviceStatistics
    {
        int MeasurementCount { get; }
        int CalibrationCount { get; }
    }
}
