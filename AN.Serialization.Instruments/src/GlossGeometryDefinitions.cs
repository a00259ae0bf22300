/*
 * Holds integer gloss measuring angles for named instruments, as compile-time constants. Only 20,
 * 60 and 85 occur, each shared by several names.
 */
namespace AN.Serialization.Instruments
{
    public class GlossGeometryDefinitions
    {
        public const int TriGlossGeo20 = 20;

        public const int TriGlossGeo60 = 60;

        public const int TriGlossGeo85 = 85;

        public const int RhopointGeo20 = 20;

        public const int RhopointGeo60 = 60;

        public const int RhopointGeo85 = 85;

        public const int AmxGeo60 = 60;

        public const int Spectro2ProfilerGeo60 = 60;

        public const int Spectro2GuideGeo60 = 60;
    }
}
