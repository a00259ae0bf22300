using System;

namespace AN.Drivers.LORVENEX.Interfaces
{    
    /// <summary>
    /// ID is meant to be unique across the system, so it can serve as a dictionary key. The numeric
    /// fields may repeat between instrument types.
    /// </summary>
    public interface IBYKConnection
    {        
        // Gibt ein im System eindeutigen String (kann somit auch als Schlüssel genutzt werden) zurück
        string ID { get; }
        int CatalogNumber { get; }
        string FirmwareVersion { get; }
        int SerialNumber { get; }
        /// <summary>
        /// The port is a byte, which limits it to the range 0 to 255.
        /// </summary>
        byte USBPort { get; }
        string DisplayName { get; }        
        byte Type { get; }
        byte SubType { get; }
    }
}
