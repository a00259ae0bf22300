/*
 * Event data for a change in serial ports, carrying an EventType and either plain port names or
 * SerialPortInfo records, depending on which constructor is used.
 */
using System;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable.Driver
{
    /// <summary>
    /// Only one of SerialPorts or SerialPortsInfo is set by each constructor; the other stays null.
    /// </summary>
    public class PortsChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// With this overload both port arrays stay null, so handlers must check them before use.
        /// </summary>
        public PortsChangedEventArgs(EventType eventType)
        {
            this.EventType = eventType;
        }

        public PortsChangedEventArgs(EventType eventType, string[] serialPorts)
        {
            this.EventType = eventType;
            this.SerialPorts = serialPorts;
        }

        public PortsChangedEventArgs(EventType eventType, SerialPortInfo[] serialPortsInfo)
        {
            this.EventType = eventType;
            this.SerialPortsInfo = serialPortsInfo;
        }

        public string[] SerialPorts { get; set; }

        public SerialPortInfo[] SerialPortsInfo { get; set; }

        /// <summary>
        /// EventType is fixed at construction, while both port arrays stay settable afterwards.
        /// </summary>
        public EventType EventType { get; }
    }
}
