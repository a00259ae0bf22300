using AN.Drivers.Variable.Interfaces;

namespace AN.Drivers.Variable
{
    /// <summary>
    /// One instrument found on one serial port: what the probe read from it and the port settings
    /// to reach it again.
    /// </summary>
    public interface IVariableConnection
    {
        ISetupInformation InstrumentSetupInformation { get; }
        IVariablePortSettings PortSettings { get; }
    }
}
