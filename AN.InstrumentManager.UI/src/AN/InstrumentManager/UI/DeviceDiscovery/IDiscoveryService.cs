/*
 * Disposable source of discovered devices: callers read the devices found so far, then follow
 * later arrivals and losses through two DeviceAbstraction events.
 */
using System;
using System.Collections.Generic;
using AN.InstrumentManager.UI.DeviceDiscovery.Models;

namespace AN.InstrumentManager.UI.DeviceDiscovery
{
    public interface IDiscoveryService : IDisposable
    {
        IEnumerable<DeviceAbstraction> GetPreviousFoundDevices();

        event Action<DeviceAbstraction> NewDeviceDiscovered;

        event Action<DeviceAbstraction> DeviceLost;
    }
}
