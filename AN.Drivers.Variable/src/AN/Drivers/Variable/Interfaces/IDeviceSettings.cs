/*
 * Read-only device settings: two worklist labels and two validity periods in minutes.
 */
namespace AN.Drivers.Variable.Interfaces
{
    public interface IVariableDeviceSettings
    {
        string WorklistItemLabel1 { get;}
        string WorklistItemLabel2 { get; }

        int CalibrationValidPeriodInMinutes { get; }
        int GreenCheckValidPeriodInMinutes { get; }
    }
}
