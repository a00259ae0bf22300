/*
 * Pairs a COM port with a device name; ToString gives "COM3 - Scale", or just the name when the
 * port is null, empty or whitespace.
 */
using AN.InstrumentManager.Common.Contracts;

namespace AN.InstrumentManager.Common.DataEntities
{
    public class ComDevice
    {
        public string ComPort { get; set; }
        
        public string Name { get; set; }

        public override string ToString()
        {
            if (string.IsNullOrWhiteSpace(ComPort))
            {
                return Name;
            }
            return ComPort + " - " + Name;
        }
    }
}
