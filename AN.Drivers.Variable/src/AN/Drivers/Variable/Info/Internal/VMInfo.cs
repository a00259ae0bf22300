/*
 * Fixed counts for camera angles, spectral angles and spectral points.
 */
namespace AN.Drivers.Variable.Info.Internal
{
    internal static class VMInfo
    {
        public const int CAMERA_ANGLE_COUNT = 3;
        public const int SPECTRAL_ANGLE_COUNT = 6;
        public const int SPECTRAL_PTS_CNT = 31;
    }
}
