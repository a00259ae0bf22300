/*
 * Values are numbered 0 to 10 in declaration order, so inserting a member shifts the numbers after
 * it.
 */
namespace AN.InstrumentManager.Common.Enums
{
    public enum InstrumentType
    {
        Stub,
        AutomatchicVision,
        RENNEDOR7500Scale,
        VirtualScale,
        RENNEDORVisionScale,
        MettlerBBA,
        Fractal,
        Sartorius,
        VirtualSerialScale,
        AutomatchicX,
        None
    }
}
