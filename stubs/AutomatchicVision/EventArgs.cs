// Stand-in for the AMV instrument SDK, which can't be had here: a simulated instrument that
// runs in-process (see SimulatedInstrument). This file: the event arguments and small results.
using ColorResearch.Drivers.AutomatchicVision.Enums;

namespace ColorResearch.Drivers.AutomatchicVision
{
    /// <summary>
    /// Event about one connection.
    /// </summary>
    public class InstrumentEventArgs : System.EventArgs
    {
        public InstrumentEventArgs(AutomatchicVisionConnection connection)
        {
            Connection = connection;
        }

        public AutomatchicVisionConnection Connection { get; private set; }
    }

    /// <summary>
    /// A connection appeared (Connected) or went away. SystemStateInfo is the state the
    /// instrument reported on connecting; it may be null.
    /// </summary>
    public class ConnectionChangedEventArgs : InstrumentEventArgs
    {
        public ConnectionChangedEventArgs(AutomatchicVisionConnection connection, bool connected, SystemStateInfo systemStateInfo) : base(connection)
        {
            Connected = connected;
            SystemStateInfo = systemStateInfo;
        }

        public bool Connected { get; private set; }

        public SystemStateInfo SystemStateInfo { get; private set; }
    }

    /// <summary>
    /// The instrument asks the host to synchronize its worklist.
    /// </summary>
    public class SynchronizeEventArgs : InstrumentEventArgs
    {
        public SynchronizeEventArgs(AutomatchicVisionConnection connection) : base(connection)
        {
        }
    }

    public class SystemStateInfo
    {
        public EnumSystemSubstate SystemSubstate { get; set; }
    }

    /// <summary>
    /// Result of enabling WiFi: Result "OK" on success; Reason says why it failed.
    /// </summary>
    public class WiFiEnabledInfo
    {
        public string Result { get; set; }

        public string Reason { get; set; }
    }
}
