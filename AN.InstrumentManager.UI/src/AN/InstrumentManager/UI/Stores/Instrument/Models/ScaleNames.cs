/*
 * Scale record with an optional Guid Id, serial number and name.
 */
using System;

namespace AN.InstrumentManager.UI.Stores.Instrument.Models
{
    public struct ScaleNames
    {
        public Guid? Id;
        public string SerialNumber;
        public string Name;
    }
}
