using AN.Serialization.Instruments.Variable;

namespace AN.Drivers.Variable.Interfaces
{
    /// <summary>
    /// One item of the instrument's worklist, with its measurement once one is downloaded.
    /// </summary>
    public interface IWorklistRecord
    {
        int Id { get; }
        int Order { get; }
        string Name { get; }
        string Label1 { get; }
        string Label2 { get; }
        bool HasMeasurement { get; }
        AmxMeasurement Measurement { get; }
    }
}
