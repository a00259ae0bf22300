namespace AN.Drivers.Variable.Interfaces
{
    /// <summary>
    /// A serial port as the port scan reports it.
    /// </summary>
    public interface ISerialPortInfo
    {
        string DeviceId { get; }
        string Name { get; }
        string Manufacturer { get; }
        /// <summary>
        /// n of "(COMn)" in Name, 0 when Name holds none.
        /// </summary>
        ushort PortNumber { get; }
    }
}
