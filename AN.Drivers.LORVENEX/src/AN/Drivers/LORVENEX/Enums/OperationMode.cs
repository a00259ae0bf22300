/*
 * Byte modes; Unknown is 0x64 (100), set apart from the real modes 0 and 1.
 */
namespace AN.Drivers.LORVENEX.Enums
{
    public enum OperationMode : byte
    {
        Unknown = 0x64,
        OEM = 0x00,
        AM6i = 0x01
    }
}
