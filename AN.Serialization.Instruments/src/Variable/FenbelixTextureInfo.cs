/*
 * Holds optional texture readings as nullable doubles: two coarseness values and glint values
 * labelled 25, 45 and 75.
 */
namespace AN.Serialization.Instruments.Variable
{
    public class FenbelixTextureInfo
    {

        public double? DiffuseCoarseness { get; set; }
        public double? Coarseness { get; set; }
        public double? Glints25 { get; set; }
        public double? Glints45 { get; set; }
        public double? Glints75 { get; set; }
    }
}
