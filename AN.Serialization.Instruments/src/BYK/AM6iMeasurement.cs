/*
 * Models a BYK measurement whose texture readings (coarseness, diffuse coarseness and glints at
 * three angles) are grouped in AM6iTextureInfo and read from, or written through, the base class.
 */
namespace AN.Serialization.Instruments.BYK
{
    using Enums;

    public class AM6iMeasurement : BykMeasurementBase
    {
        AM6iTextureInfo _fenbelixTexture;

        public AM6iMeasurement()
            : base("1.0", InstrumentType.BykMac)
        {
        }

        public AM6iTextureInfo FenbelixTexture
        {
            // Loaded on first read; if GetFenbelixTexture returns null, the field stays null and
            // the next read fetches again.
            get { return _fenbelixTexture ?? (_fenbelixTexture = GetFenbelixTexture()); }
            set
            {
                _fenbelixTexture = value;
                SetFenbelixTexture(_fenbelixTexture);
            }
        }
    }

    public class AM6iTextureInfo
    {
        public double? DiffuseCoarseness { get; set; }

        public double? Coarseness { get; set; }

        public double? Glints25 { get; set; }

        public double? Glints45 { get; set; }

        public double? Glints75 { get; set; }
    }
}
