/*
 * Reports a fixed virtual scale that is always connected and active, with Id "virtual-scale" and
 * an empty serial and firmware. Every setter except IsWiFiConfigured discards its value, so
 * callers cannot change what it reports.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Extensions;
using AN.InstrumentManager.Common.Translations;

namespace AN.InstrumentManager.UI.InstrumentEngine.Instruments
{
    public class StubScaleInstrument : IInstrument
    {
        /// <summary>
        /// When inactive only the Id is shown; when active the label and the unconnected connection
        /// type are added, even though IsConnected is true.
        /// </summary>
        public string ToShortString(bool isActive)
        {
            return isActive
                ? $"{TranslationHelper.Active}: {Id}, {ConnectionType}"
                : $"{Id}";
        }

        public string ToConnectedString()
        {
            return $"{string.Format(IsConnected ? TranslationHelper.InstrumentConnected : TranslationHelper.InstrumentDisconnected, InstrumentType)} ({SerialNumber})";
        }


        public string Id { get => "virtual-scale"; set { } }

        public string Name { get => InstrumentType.GetNameString(); set { } }

        public string SerialNumber { get => string.Empty; set { } }

        public string FirmwareVersion { get => string.Empty; set { } }

        public string ConnectionType { get => TranslationHelper.Unconnected; set { } }

        public InstrumentType InstrumentType => InstrumentType.Stub;

        public bool IsConnected { get => true; set { } }

        public bool IsActive { get => IsConnected; set { } }

        public string MinimumFirmwareVersion => "0.0";

        public bool? IsWiFiConfigured { get; set; }
    }
}
