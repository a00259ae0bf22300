/*
 * Ushort error codes: high byte 0x01 covers USB and finding the unit, and 0x02 covers writing and
 * responses.
 */
namespace AN.Drivers.LORVENEX.Enums
{
    public enum ProtocolError:ushort
    {
        NotEnoughtMemory = 0x0001,
        IllegalArgument = 0x0002,
        MoreOutputSpaceRequired = 0x0003,
        CannotOpenUSB = 0x0101,
        NoUnit = 0x0102,
        CannotReadFromUnit = 0x00C8,
        CannotWriteToUnit = 0x0201,
        ResponseNotValid = 0x0204
    }
}
