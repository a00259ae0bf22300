/*
 * Plain container for texture results: one graininess value plus sparkling area, grade and
 * intensity for the suffixes 15, 45 and 75. All ten properties are nullable, so a reading that was
 * not supplied stays null instead of 0.
 */
namespace AN.Serialization.Instruments.Variable
{
    public class OemTextureInfo
    {
        public double? Graininess { get; set; }
        
        public double? SparklingArea15 { get; set; }
        
        public double? SparklingArea45 { get; set; }
        
        public double? SparklingArea75 { get; set; }
        
        public double? SparklingGrade15 { get; set; }
        
        public double? SparklingGrade45 { get; set; }
        
        public double? SparklingGrade75 { get; set; }
        
        public double? SparklingIntensity15 { get; set; }
        
        public double? SparklingIntensity45 { get; set; }
        
        public double? SparklingIntensity75 { get; set; }
    }
}
