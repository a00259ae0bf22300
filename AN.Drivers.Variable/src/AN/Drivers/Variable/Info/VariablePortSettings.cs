/*
 * Carries the line parameters, handshake options and read/write timeouts, in seconds, for one
 * serial port, together with the port's number and names.
 */
using System.IO.Ports;
using AN.Drivers.Variable.Interfaces;

namespace AN.Drivers.Variable.Info
{
    /// <summary>
    /// Serial settings of one port; UpdatePort points a clone at the port "COMn" being probed.
    /// </summary>
    public class VariablePortSettings : IVariablePortSettings
    {
        public string PortName { get; set; }
        public string PortFullName { get; set; }
        public ushort PortNumber { get; set; }
        public int BaudRate { get; set; }
        public Parity ParityBits { get; set; }
        public int DataBits { get; set; }
        public StopBits StopBits { get; set; }
        public Handshake? Handshake { get; set; }
        public bool? RtsEnable { get; set; }
        public bool? DtrEnable { get; set; }
        public int ReadTimeoutInSeconds { get; set; }
        public int WriteTimeoutInSeconds { get; set; }

        public IVariablePortSettings Clone()
        {
            // MemberwiseClone copies every property. All of them are value types, nullable enums
            // or immutable strings, so changing the clone never affects the source.
            return (IVariablePortSettings)MemberwiseClone();
        }

        public void UpdatePort(ushort portNumber, string portFullName)
        {
            PortNumber = portNumber;
            PortFullName = portFullName;
            // The three port fields are always set together, so PortName matches PortNumber: 5
            // gives "COM5". PortFullName is kept exactly as passed.
            PortName = $"COM{portNumber}";
        }

        public override string ToString()
        {
            return $"{PortName} ({PortFullName}) {BaudRate} {ParityBits} {DataBits} {StopBits}";
        }
    }
}
