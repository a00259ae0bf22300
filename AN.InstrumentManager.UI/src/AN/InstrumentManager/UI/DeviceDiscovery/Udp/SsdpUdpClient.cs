using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AN.InstrumentManager.UI.DeviceDiscovery.Udp.Models;
using AN.IM.Shared.Logger;

namespace AN.InstrumentManager.UI.DeviceDiscovery.Udp
{
    /// <summary>
    /// SSDP Udp client
    /// </summary>
    public class SsdpUdpClient : IDisposable
    {
        /// <summary>
        /// SSDP multicast group and port; the M-SEARCH HOST header is built from these same two
        /// constants.
        /// </summary>
        private const string MulticastAddress = "239.255.255.250";
        private const int SsdpPort = 1900;

        private readonly ILogger _logger;

        /// <summary>
        /// The thread that will handle incoming messages
        /// </summary>
        private Thread _listeningThread;

        // Current socket for outbound messages
        private volatile Socket _socket;

        // Flag indicating whether the object has already been started
        private bool _started;
        /// <summary>
        /// Fixed local port, so only one instance per machine can bind it; a second bind fails and
        /// is only logged.
        /// </summary>
        private int _receivingPort = 55500;

        public event Action<SsdpResponse> DeviceReceived;

        public SsdpUdpClient(ILogger logger)
        {
            _logger = logger;
            // On a SocketException the socket may be left unbound or null, and later Receive or
            // SendTo calls will throw.
            try
            {
                // Create the network socket
                _socket = new Socket(
                    AddressFamily.InterNetwork,
                    SocketType.Dgram,
                    ProtocolType.Udp);
                // Enable broadcast messages on the socket
                _socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                // DontRoute keeps datagrams on directly attached networks, so devices behind a
                // router are not reached.
                _socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, 1);

                // Bind the socket to an end point
                _socket.Bind(new IPEndPoint(IPAddress.Any, _receivingPort));
                // A 1500 ms receive timeout ends the listening loop once no reply has arrived for
                // that long.
                _socket.ReceiveTimeout = 1500;
            }
            catch (SocketException ex)
            {
                logger.LogError("Could not start SSDP UDP client, autodiscovery of RENNEDOR Vision will not work", ex);
            }
        }

        /// <summary>
        /// Background thread to handle incoming messages
        /// </summary>
        public void ListeningThread()
        {
            // Only allow this method to be run once
            if (_started)
            {
                return;
            }

            // The check and set are not atomic, so two threads starting together can both pass the
            // guard.
            _started = true;

            while (true)
            {
                // Replies longer than 1024 bytes raise error 10040 and stop listening. Unused
                // buffer bytes are zero and are removed by Trim.
                byte[] buffer = new byte[1024];
                try
                {
                    _socket.Receive(buffer);
                    string message = Encoding.ASCII.GetString(buffer).Trim();
                    DecodeMessage(message);
                }
                catch (SocketException ex) when (ex.ErrorCode == 10060)
                {
                    // connection timeout
                    break;
                }
                catch (SocketException ex) when (ex.ErrorCode == 10040)
                {
                    // A datagram that was sent was larger than the buffer supplied.
                    break;
                }
                catch (ObjectDisposedException)
                {
                    // Thread stopped because socket client was disposed
                    break;
                }
                catch (SocketException ex)
                {
                    _logger.LogError($@"{nameof(SsdpUdpClient)} {ex.Message}, Code: {ex.ErrorCode}", ex);
                    break;
                }
                catch (Exception ex)
                {
                    _logger.LogError($"{nameof(SsdpUdpClient)} " + ex.Message, ex);
                    break;
                }
            }

            // Cleared on any exit, so the next SendPollRequest can start a new listener.
            _started = false;
        }

        private void DecodeMessage(string message)
        {
            try
            {
                // Header lines must end with CRLF; replies using bare LF are not matched and are
                // ignored.
                var lines = message.Split(new string[] { "\r\n" }, StringSplitOptions.None);

                //All three of the SSDP response codes are required
                //otherwise we will just ignore this response and move on
                var location = lines.FirstOrDefault(l => l.StartsWith("location:", StringComparison.OrdinalIgnoreCase))?.Split(new string[] { ": " }, StringSplitOptions.None)[1].Trim();
                // Only the text after the first ": " is kept, so a header written without a space
                // after the colon throws and the reply is dropped.
                var st = lines.FirstOrDefault(l => l.StartsWith("st:", StringComparison.OrdinalIgnoreCase))?.Split(new string[] { ": " }, StringSplitOptions.None)[1].Trim();
                var usn = lines.FirstOrDefault(l => l.StartsWith("usn:", StringComparison.OrdinalIgnoreCase))?.Split(new string[] { ": " }, StringSplitOptions.None)[1].Trim();

                if (location == null || st == null || usn == null)
                {
                    return;
                }

                var response = new SsdpResponse
                {
                    Location = location,
                    ST = st,
                    USN = usn
                };

                DeviceReceived?.Invoke(response);
            }
            catch (IndexOutOfRangeException)
            {
                // A header present without a ": " separator ends up here, and the reply is
                // silently dropped.
                return;
            }
        }

        public void SendPollRequest()
        {
            // Start the background thread
            // Each discovery must start a background thread because it will
            // handle the response from the SSDP multicast request
            _listeningThread = new Thread(ListeningThread);
            // The listener starts before the requests go out, so fast replies are not missed.
            _listeningThread.Start();

            // Set up destination address
            IPAddress multicastGroup = IPAddress.Parse(MulticastAddress);

            // Convert request details to byte array
            byte[] sendbuf = Encoding.ASCII.GetBytes(GetRequestBody());

            // Send request
            foreach (var adapter in getNetworkInterfaces())
            {
                IPEndPoint ep = new IPEndPoint(multicastGroup, SsdpPort);
                // The multicast interface option takes the adapter index in network byte order,
                // which is why HostToNetworkOrder is used.
                _socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.HostToNetworkOrder(adapter.Index));
                _ = _socket.SendTo(sendbuf, ep);
            }
        }

        /// <summary>
        /// Discovery request body
        /// </summary>
        /// <returns></returns>
        private string GetRequestBody()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("M-SEARCH * HTTP/1.1\r\n");
            sb.Append($"HOST: {MulticastAddress}:{SsdpPort}\r\n");
            sb.Append("MAN: \"ssdp:discover\"\r\n");

            // this line is important. If not set (?) then rennedor vision won't answer with xml (mayby required for answer from any device)
            sb.Append("MX: 1\r\n");
            // The blank line after the last header ends the request. ssdp:all asks every device
            // type to answer.
            sb.Append("ST: ssdp:all\r\n\r\n");

            return sb.ToString();
        }

        /// <summary>
        /// Clean up
        /// </summary>
        public void Dispose()
        {
            _socket?.Close();

            _socket?.Dispose();

            // Close makes a blocked Receive throw ObjectDisposedException, which ends the loop
            // before Abort is reached.
            _listeningThread?.Abort();
        }

        private System.Collections.Generic.IEnumerable<System.Net.NetworkInformation.IPv4InterfaceProperties> getNetworkInterfaces()
        {
            // Only adapters that are up, support multicast, have multicast addresses and have IPv4
            // properties are returned.
            return System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                .Where(adapter => adapter.GetIPProperties().MulticastAddresses.Any())
                .Where(adapter => adapter.SupportsMulticast)
                .Where(adapter => adapter.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                .Select(adapter => adapter.GetIPProperties().GetIPv4Properties())
                .Where(p => p != null);
        }
    }
}
