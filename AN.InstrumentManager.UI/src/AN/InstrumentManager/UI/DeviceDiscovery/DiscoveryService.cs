/*
 * The first read of Instance starts a timer. Each tick drops devices that have been silent too
 * long, then sends a new SSDP search. Answers come back through the UDP client's event, stamp
 * their location's last-seen time and, for a location neither known nor already being fetched,
 * start one HTTP fetch. Its decoded result is stored before NewDeviceDiscovered fires. The three
 * dictionaries share the location string as their key and are used concurrently from the timer and
 * receive callbacks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AN.IM.Shared.Logger;
using AN.InstrumentManager.UI.DeviceDiscovery.Helpers;
using AN.InstrumentManager.UI.DeviceDiscovery.Http;
using AN.InstrumentManager.UI.DeviceDiscovery.Models;
using AN.InstrumentManager.UI.DeviceDiscovery.Udp;
using AN.InstrumentManager.UI.DeviceDiscovery.Udp.Models;
using GalaSoft.MvvmLight.Ioc;

namespace AN.InstrumentManager.UI.DeviceDiscovery
{
    /// <summary>
    /// Searches the network by SSDP at a fixed interval, fetches the UPnP description of each new
    /// location and reports the devices found, and those that stopped answering, to the drivers.
    /// </summary>
    public sealed class DiscoveryService : IDiscoveryService
    {
        /// <summary>
        /// Milliseconds between searches. It is also the base of the lost-device limit: 10 s × 3 =
        /// 30 s.
        /// </summary>
        private const int PollInterval = 10000;

        // A device that has not answered for this many searches is lost.
        private const int LostAfterPolls = 3;

        private static readonly Lazy<DiscoveryService> LazyInstance =
            new Lazy<DiscoveryService>(() => new DiscoveryService(SimpleIoc.Default.GetInstance<ILogger>()));

        private readonly ILogger _logger;
        private readonly SsdpUdpClient _udpClient;
        private readonly SsdpHttpClient _httpClient = new SsdpHttpClient();
        private readonly Timer _timer;

        // Keyed by the description location, since a device answers once per service type.
        private readonly ConcurrentDictionary<string, DeviceAbstraction> _devices = new ConcurrentDictionary<string, DeviceAbstraction>();
        private readonly ConcurrentDictionary<string, DateTime> _lastSeen = new ConcurrentDictionary<string, DateTime>();
        /// <summary>
        /// Locations whose description fetch is under way. TryAdd on this dictionary lets only one
        /// handler fetch a given location at a time.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> _pending = new ConcurrentDictionary<string, bool>();

        public static DiscoveryService Instance => LazyInstance.Value;

        public event Action<DeviceAbstraction> NewDeviceDiscovered;

        public event Action<DeviceAbstraction> DeviceLost;

        private DiscoveryService(ILogger logger)
        {
            _logger = logger;
            _udpClient = new SsdpUdpClient(logger);
            _udpClient.DeviceReceived += OnDeviceReceived;
            // A due time of 0 runs the first search at once, then one every PollInterval.
            _timer = new Timer(Poll, null, 0, PollInterval);
        }

        public IEnumerable<DeviceAbstraction> GetPreviousFoundDevices()
        {
            return _devices.Values.ToArray();
        }

        private void Poll(object state)
        {
            try
            {
                RemoveLostDevices();
                _udpClient.SendPollRequest();
            }
            catch (Exception ex)
            {
                // Catching here keeps an exception from escaping the timer callback on the thread
                // pool.
                _logger.LogError(ex.Message, ex);
            }
        }

        /// <summary>
        /// async void, so no caller can await it or see its failures; errors are caught inside.
        /// </summary>
        private async void OnDeviceReceived(SsdpResponse response)
        {
            if (!Uri.TryCreate(response.Location, UriKind.Absolute, out var location))
            {
                return;
            }

            var key = location.ToString();
            // Every answer refreshes the time, including answers from known devices, which keeps
            // those devices from being dropped.
            _lastSeen[key] = DateTime.UtcNow;

            // The description is fetched once per location, not for each answer.
            if (_devices.ContainsKey(key) || !_pending.TryAdd(key, true))
            {
                return;
            }

            try
            {
                var xml = await _httpClient.GetSsdpXmlAsync(location);
                // If the fetch returns null or the reply decodes to null, nothing is added. The
                // pending mark is removed afterwards, so the next answer from that location tries
                // again.
                var device = xml == null ? null : DecodeXmlHelper.DecodeMessage(location, xml);

                if (device != null && _devices.TryAdd(key, device))
                {
                    _logger.LogInfo($"Device discovered: {device}");
                    NewDeviceDiscovered?.Invoke(device);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"Device description at {location} could not be read: {ex.Message}", ex);
            }
            finally
            {
                _pending.TryRemove(key, out _);
            }
        }

        private void RemoveLostDevices()
        {
            // Example: a device last heard at t=0 is kept at a tick at t=29 s, and is dropped at
            // t=31 s, when the limit is t=1 s.
            var limit = DateTime.UtcNow.AddMilliseconds(-PollInterval * LostAfterPolls);

            foreach (var key in _devices.Keys)
            {
                if (_lastSeen.TryGetValue(key, out var seen) && seen >= limit)
                {
                    continue;
                }

                // TryRemove lets only one caller raise DeviceLost for a location. A later answer
                // makes the location new again, and its description is fetched anew.
                if (_devices.TryRemove(key, out var device))
                {
                    _logger.LogInfo($"Device lost: {device}");
                    DeviceLost?.Invoke(device);
                }
            }
        }

        public void Dispose()
        {
            // The timer is disposed first, so no new tick starts on clients that are being
            // disposed.
            _timer.Dispose();
            _udpClient.Dispose();
            _httpClient.Dispose();
        }
    }
}
