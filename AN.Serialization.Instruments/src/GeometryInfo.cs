/*
 * Describes one measuring geometry as a set of angles plus a diffuse flag. Name is never set by
 * either constructor and stays null until assigned.
 */
namespace AN.Serialization.Instruments
{
    public class GeometryInfo
    {
        public string Name { get; set; }

        public int ResultingAngle { get; set; }

        public int IlluminationAngle { get; set; }

        public int DetectionAngle { get; set; }

        public int Azimuth { get; set; }

        public bool Diffuse { get; set; }

        /// <summary>
        /// When omitted, azimuth defaults to 0 and diffuse to false.
        /// </summary>
        public GeometryInfo(int resultingAngle, int illuminationAngle, int detectionAngle, int azimuth = 0, bool diffuse = false)
        {
            ResultingAngle = resultingAngle;
            IlluminationAngle = illuminationAngle;
            DetectionAngle = detectionAngle;
            Azimuth = azimuth;
            Diffuse = diffuse;
        }

        public GeometryInfo()
        {

        }
    }
}
