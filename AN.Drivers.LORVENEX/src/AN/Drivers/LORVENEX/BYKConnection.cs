/*
 * Holds the identifying data of one detected instrument connection; its properties can be read
 * publicly but assigned only inside the assembly.
 */
using System.Diagnostics;
using AN.Drivers.LORVENEX.Interfaces;

namespace AN.Drivers.LORVENEX
{
    [DebuggerDisplay("[{ID}]=> CatalogNr: {CatalogNumber}, Connection: {SerialNumber} , USBPort: {USBPort}")]
    public sealed class BYKConnection : IBYKConnection
    {
        public string ID { get; internal set; }
        public int CatalogNumber { get; internal set; }
        public string FirmwareVersion { get; internal set; }
        public int SerialNumber { get; internal set; }
        public byte USBPort { get; internal set; }
        public byte Type { get; internal set; }
        public byte SubType { get; internal set; }

        /// <summary>
        /// CatalogNumber is not set here, so it stays 0 until it is assigned through its internal
        /// setter.
        /// </summary>
        internal BYKConnection(string instrument, int serial, byte usbPort, byte type, byte subtype, string firmware)
        {
            ID = instrument;
            SerialNumber = serial;
            USBPort = usbPort;
            Type = type;
            SubType = subtype;
            FirmwareVersion = firmware;
        }

        /// <summary>
        /// Built from SerialNumber alone; serial 1234 gives "BYKConnection: 1234".
        /// </summary>
        public string DisplayName
        {
            get
            {
                return string.Format("BYKConnection: {0}", SerialNumber);
            }
        }
    }
}
