/*
 * Plain struct holding the Location, ST and USN strings of one SSDP response.
 */
namespace AN.InstrumentManager.UI.DeviceDiscovery.Udp.Models
{
    public struct SsdpResponse
    {
        public string Location;
        public string ST;
        public string USN;
    }
}
