/*
 * Holds integer angle codes for the measuring geometries of named instruments. Each code is a
 * compile-time constant. Several names share one value (25, 45, 110 and 8 each recur), so a value
 * alone cannot be mapped back to one name. Names containing "Min" hold the negative counterpart of
 * the angle in their name.
 */
namespace AN.Serialization.Instruments
{
    public class GeometryDefinitions
    {
        /// <summary>
        /// A const is copied into calling assemblies at compile time, so changing a value here
        /// requires those callers to be rebuilt.
        /// </summary>
        public const int MacbethGeoMin25 = -25;

        public const int MacbethGeoMin45 = -45;

        public const int MacbethGeo110 = 110;

        public const int AM3Geo25 = 25;

        public const int AM3Geo45 = 45;

        public const int AM3Geo110 = 110;

        public const int AMVisionGeo25 = 25;

        public const int AMVisionGeo45 = 45;

        public const int AMVisionGeo110 = 110;

        public const int AutomatchicVision2Geo25 = 25;

        public const int AutomatchicVision2Geo45 = 45;

        public const int AutomatchicVision2Geo110 = 110;

        public const int AM6iGeoMin15 = -15;

        public const int AM6iGeo15 = 15;

        public const int AM6iGeo25 = 25;

        public const int AM6iGeo45 = 45;

        public const int AM6iGeo75 = 75;

        public const int AM6iGeo110 = 110;

        public const int BykMacIGeoMin15 = -15;

        public const int BykMacIGeo15 = 15;

        public const int BykMacIGeo25 = 25;

        public const int BykMacIGeo45 = 45;

        public const int BykMacIGeo75 = 75;

        public const int BykMacIGeo110 = 110;

        public const int DF110Geo = 8;

        public const int SelveRa500Geo = 8;

        public const int SF600Geo = 8;

        public const int SelveRa800Geo = 8;

        public const int SelveRa800WetGeo = 8;

        public const int SelveRa1000Geo = 8;

        /// <summary>
        /// Negative even though its name has no "Min" part.
        /// </summary>
        public const int LabScanXEGeo = -45;

        public const int TeleFlash445Geo = 45;

        public const int ERX1455Geo = 45;

        public const int GenericPaintGeo = 8;

        public const int Spectro2Guide45Geo = 45;

        public const int Spectro2GuideD8Geo = 8;

        public const int Color2View45Geo = 45;

        public const int Spectro2Profiler45Geo = 45;

        public const int AMXGeoMin15 = -15;

        public const int AMXGeo15 = 15;

        public const int AMXGeo25 = 25;

        public const int AMXGeo45 = 45;

        public const int AMXGeo75 = 75;

        public const int AMXGeo110 = 110;

        public const int Lambda950Geo = 8;

        /// <summary>
        /// The only code here equal to zero.
        /// </summary>
        public const int Spectro1Geo = 0;

        public const int Ci78000Geo = 8;
    }
}
