/*
 * Turns a UPnP device description document into a DeviceAbstraction. The text is deserialized into
 * the rootType classes, and the result carries URLBase as a Uri, the device's friendly name,
 * manufacturer, model name, model number and serial number, and the location the XML came from.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using AN.InstrumentManager.UI.DeviceDiscovery.Models;

namespace AN.InstrumentManager.UI.DeviceDiscovery.Helpers
{
    public static class DecodeXmlHelper
    {
        public static DeviceAbstraction DecodeMessage(Uri xmlLocation, string message)
        {
            var serializer = new XmlSerializer(typeof(Http.Xml.rootType));

            using (TextReader reader = new StringReader(message))
            {
                var xml = serializer.Deserialize(reader) as Http.Xml.rootType;

                // Returns null when deserialization yields nothing or URLBase has no value;
                // missing device fields become null instead.
                if (xml == null || xml.URLBase?.Value == null) return null;

                return new DeviceAbstraction()
                {
                    UrlBase = new Uri(xml.URLBase?.Value),
                    DeviceFriendlyName = xml.device?.friendlyName?.Value,
                    DeviceManufacturer = xml.device?.manufacturer?.Value,
                    DeviceModelName = xml.device?.modelName?.Value,
                    DeviceModelNumber = xml.device?.modelNumber?.Value,
                    DeviceSerialNumber = xml?.device?.serialNumber?.Value,
                    XmlLocation = xmlLocation
                };
            }
        }
    }
}
