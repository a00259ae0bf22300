/*
 * Mutable camera options: limit switches for diffuse and geometries 15, 45 and 75, a geometry 75
 * enable, an exposure-time mode and a diffuse filter switch.
 */
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Info
{
    public class CameraSettings 
    {
        public bool LimitEnabledForDiff { get; set; }
        public bool LimitEnabledForGeo15 { get; set; }
        public bool LimitEnabledForGeo45 { get; set; }
        public bool LimitEnabledForGeo75 { get; set; }
        public bool Geometry75Enabled { get; set; }
        public ExposureTimeControl ExposureTimeControl { get; set; }
        public bool DiffuseFilterEnabled { get; set; }
    }
}
