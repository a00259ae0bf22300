/*
 * Byte codes for single gloss angles (0 to 2) and their combinations (3 to 5).
 */
namespace AN.Drivers.LORVENEX.Enums
{
    public enum GlossGeometry : byte
    {
        G20=0x00,
        G60=0x01,
        G85=0x02,
        G20_60=0x03,
        G60_85=0x04,
        G20_60_85=0x05
    }
}
