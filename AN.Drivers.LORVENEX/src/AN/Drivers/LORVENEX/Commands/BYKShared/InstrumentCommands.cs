/*
 * Defines a single ushort command code, zero, for reading instrument information.
 */
namespace AN.Drivers.LORVENEX.Commands.BYKShared
{
    internal enum InstrumentCommands : ushort
    {
        INSTRUMENT_INFO = 0x0000,
    }
}
