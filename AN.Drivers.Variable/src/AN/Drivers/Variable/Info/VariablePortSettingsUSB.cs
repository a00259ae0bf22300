using System.IO.Ports;

namespace AN.Drivers.Variable.Info
{
    /// <summary>
    /// The instrument's USB virtual COM port: 115200 8N1, no handshake, DTR and RTS raised.
    /// </summary>
    public class VariablePortSettingsUSB : VariablePortSettings
    {
        public VariablePortSettingsUSB()
        {
            BaudRate = 115200;
            ParityBits = Parity.None;
            DataBits = 8;
            StopBits = StopBits.One;
            Handshake = System.IO.Ports.Handshake.None;
            RtsEnable = true;
            DtrEnable = true;
            ReadTimeoutInSeconds = 5;
            WriteTimeoutInSeconds = 5;
        }
    }
}
