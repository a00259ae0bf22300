/*
 * Byte codes for six camera geometries, numbered consecutively from zero to five.
 */
namespace AN.Drivers.LORVENEX.Enums
{
    public enum CameraGeometry : byte
    {
        A15=0x00,
        A45=0x01,
        A75=0x02,
        Diff=0x03,
        GEO15Minus=0x04,
        GEO15Plus=0x05
    }
}
