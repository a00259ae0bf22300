// Stand-in for the AMV instrument SDK, which can't be had here: a simulated instrument that
// runs in-process (see SimulatedInstrument). This file: one way to reach one instrument.
using System;

namespace ColorResearch.Drivers.AutomatchicVision
{
    /// <summary>
    /// One connection to one instrument. Id starts with "USB" for a USB connection; the same
    /// instrument can be reached over USB and WiFi at once, under two ids.
    /// </summary>
    public class AutomatchicVisionConnection
    {
        internal AutomatchicVisionConnection(SimulatedInstrument instrument, ConnectionType connectionType)
        {
            Instrument = instrument;
            ConnectionType = connectionType;
            Id = (connectionType == ConnectionType.Usb ? "USB-" : "WIFI-") + instrument.SerialNumber;
            SerialNumber = instrument.SerialNumber;
            InstrumentName = instrument.InstrumentName;
            FirmwareVersion = instrument.FirmwareVersion;
        }

        internal SimulatedInstrument Instrument { get; }

        public string Id { get; }

        public string SerialNumber { get; }

        public string InstrumentName { get; }

        public Version FirmwareVersion { get; }

        public ConnectionType ConnectionType { get; }

        public override string ToString()
        {
            return Id;
        }
    }
}
