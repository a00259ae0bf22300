/*
 * Byte thickness modes, passed to the thickness calibration and measurement calls.
 */
namespace AN.Drivers.LORVENEX.Enums
{
    public enum ThicknessMode : byte
    {
        Ferro=0x00,
        NonFerro=0x01,
        Auto=0x02,
        Off=0x03,
    }
}
