/*
 * Plain settable properties with no validation; the stub plugin builds a fresh instance on each
 * Info read.
 */
using AN.InstrumentManager.Common.Enums;

namespace AN.MM.Scale.Shared.Model
{
    /// <summary>
    /// Identifying and descriptive data for one scale device.
    /// </summary>
    public class ScaleInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string SerialNumber { get; set; }
        public string FirmwareVersion { get; set; }
        public string ConnectionType { get; set; }
        public InstrumentType InstrumentType { get; set; }
        /// <summary>
        /// Nullable: the stub's Info never sets it, so it reads null there.
        /// </summary>
        public decimal? MaximumScaleWeight { get; set; }
    }
}
