// Stand-in for the AMV instrument SDK, which can't be had here. This file: the SDK's helper that
// lists this machine's network adapters and the broadcast address network discovery uses.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace ColorResearch.Drivers.AutomatchicVision
{
    public class NetworkAdapterInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public NetworkInterfaceType AdapterType { get; set; }

        public override string ToString()
        {
            return Name + " (" + Description + ")";
        }
    }

    public static class NetworkAdapterHelper
    {
        /// <summary>
        /// Adapters that are up and have an IPv4 address, loopback and tunnels left out.
        /// </summary>
        public static IEnumerable<NetworkAdapterInfo> GetNetworkAdapters()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up
                            && n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                            && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel
                            && GetIPv4(n) != null)
                .Select(n => new NetworkAdapterInfo { Id = n.Id, Name = n.Name, Description = n.Description, AdapterType = n.NetworkInterfaceType })
                .ToList();
        }

        /// <summary>
        /// The adapter's IPv4 address with all host bits set; null when there is no such adapter.
        /// </summary>
        public static IPAddress GetBroadcastAddressByNetworkAdapterID(string id)
        {
            var address = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.Id == id).Select(GetIPv4).FirstOrDefault(a => a != null);
            if (address == null)
            {
                return null;
            }

            var bytes = address.Address.GetAddressBytes();
            var mask = address.IPv4Mask.GetAddressBytes();
            return new IPAddress(bytes.Select((b, i) => (byte)(b | ~mask[i])).ToArray());
        }

        private static UnicastIPAddressInformation GetIPv4(NetworkInterface networkInterface)
        {
            return networkInterface.GetIPProperties().UnicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
        }
    }
}
