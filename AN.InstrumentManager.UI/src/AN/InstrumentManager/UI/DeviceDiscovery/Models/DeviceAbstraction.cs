/*
 * Holds one discovered device's descriptive details in public fields and formats them as a single
 * line of text through ToString.
 */
using System;

namespace AN.InstrumentManager.UI.DeviceDiscovery.Models
{
    public class DeviceAbstraction
    {
        public Uri UrlBase;
        public string DeviceManufacturer;
        public string DeviceModelName;
        public string DeviceFriendlyName;
        public string DeviceModelNumber;
        public string DeviceSerialNumber;
        public Uri XmlLocation;
        public override string ToString()
        {
            // The friendly name leads with no separator, so "Lab" gives "Lab(UrlBase=...", and
            // null fields print as empty quotes.
            return
  $"{DeviceFriendlyName}(UrlBase=\"{UrlBase}\", DeviceManufacturer=\"{DeviceManufacturer}\", " +
  $"DeviceModelName=\"{DeviceModelName}\", XmlLocation=\"{XmlLocation}\", " +
  "DeviceModelNumber=\"" + DeviceModelNumber + "\", DeviceSerialNumber=\"" + DeviceSerialNumber + "\")";
        }
    }
}
