// Stand-in for the Fractal instrument SDK, which can't be had here: a simulated instrument that
// runs in-process. This file: the SDK's list of attached instruments. Attach and Detach play
// plugging a simulated instrument in and out (for tests and whoever plays the user).
using System;
using System.Collections.Generic;
using System.Linq;
using SELROTEC.DDC.Fractal.Instruments;

namespace SELROTEC.DDC.Fractal
{
    public class DeviceConnectionEventArgs : EventArgs
    {
        public DeviceConnectionEventArgs(ICanConnect device, bool attached)
        {
            Device = device;
            Attached = attached;
        }

        public ICanConnect Device { get; }

        public bool Attached { get; }
    }

    public static class DeviceManager
    {
        private static readonly List<ICanConnect> _devices = new List<ICanConnect>();

        /// <summary>
        /// Raised when an instrument is attached or detached.
        /// </summary>
        public static event EventHandler<DeviceConnectionEventArgs> DeviceConnectionChanged;

        public static IList<ICanConnect> GetDevices()
        {
            lock (_devices) return _devices.ToList();
        }

        public static AM3Device Attach(string instrumentId)
        {
            var device = new AM3Device(instrumentId);
            lock (_devices) _devices.Add(device);
            DeviceConnectionChanged?.Invoke(null, new DeviceConnectionEventArgs(device, true));
            return device;
        }

        public static void Detach(ICanConnect device)
        {
            lock (_devices)
            {
                if (!_devices.Remove(device))
                {
                    return;
                }
            }

            device.Disconnect();
            DeviceConnectionChanged?.Invoke(null, new DeviceConnectionEventArgs(device, false));
        }

        internal static bool IsAttached(ICanConnect device)
        {
            lock (_devices) return _devices.Contains(device);
        }
    }
}
