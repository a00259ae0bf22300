namespace AN.Drivers.Variable.Interfaces
{
    /// <summary>
    /// What a probe of a port learned about the instrument on it.
    /// </summary>
    public interface ISetupInformation
    {
        string DeviceName { get; }
        string DeviceModel { get; }
        string Manufacturer { get; }
        string FirmwareVersion { get; }
        string SerialNumber { get; }
        string DeviceFullModelName { get; }
        int ModelNumber { get; }
        bool IsFirmwareSupported { get; }
        IVariablePortSettings PortSettings { get; }
    }
}
