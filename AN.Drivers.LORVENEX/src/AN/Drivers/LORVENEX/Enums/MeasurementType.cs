/*
 * Byte codes for the kind of measurement. Combined is its own value 2, not AM6i|MacBeth, which
 * would be 1.
 */
namespace AN.Drivers.LORVENEX.Enums
{
    public enum MeasurementType : byte
    {        
        AM6i=0,
        MacBeth=1,
        Combined=2
    }
}
