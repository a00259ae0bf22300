/*
 * Exception whose fixed message says the SSDP UDP client is already started.
 */
using System;

namespace AN.InstrumentManager.UI.DeviceDiscovery.Udp.Models
{
    public class SsdpUdpClientAlreadyStartedException : Exception
    {
        public SsdpUdpClientAlreadyStartedException() : base("SsdpUdpClient is already started"){}
    }
}
