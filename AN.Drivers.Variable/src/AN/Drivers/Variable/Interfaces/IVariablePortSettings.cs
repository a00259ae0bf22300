using System.IO.Ports;

namespace AN.Drivers.Variable.Interfaces
{
    /// <summary>
    /// Serial settings of one port. Clone gives a copy that UpdatePort points at a probed port.
    /// </summary>
    public interface IVariablePortSettings
    {
        string PortName { get; }
        string PortFullName { get; }
        ushort PortNumber { get; }
        int BaudRate { get; }
        Parity ParityBits { get; }
        int DataBits { get; }
        StopBits StopBits { get; }
        Handshake? Handshake { get; }
        bool? RtsEnable { get; }
        bool? DtrEnable { get; }
        int ReadTimeoutInSeconds { get; }
        int WriteTimeoutInSeconds { get; }

        IVariablePortSettings Clone();
        void UpdatePort(ushort portNumber, string portFullName);
    }
}
