/*
 * Holds one instrument's identity, connection and state as settable properties, listed by Driver.
 * The debugger shows type, serial, connection and Id. A missing MaximumWeight stays null rather
 * than zero.
 */
namespace AN.InstrumentManager.Common.DataEntities
{
    using System.Diagnostics;

    [DebuggerDisplay("Json Instrument - {InstrumentType} {SerialNumber} at {ConnectionType} (Id: {Id})")]
    public class JsonInstrument
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }

        public string SerialNumber { get; set; }

        public string FirmwareVersion { get; set; }

        public string ConnectionType { get; set; }

        public string InstrumentType { get; set; }

        public bool IsConnected { get; set; }

        public bool WorklistPresent { get; set; }

        public decimal? MaximumWeight { get; set; }
    }
}
