namespace AN.Drivers.LORVENEX.Info
{
    /// <summary>
    /// The enum is kept as an int, 32 bits, as the trailing note requires.
    /// </summary>
    public enum BYKTriGlossStatusFlag // must be int == 32bit
    {
        OK = 0x00,       // no error
        ERROR = 0x01,       // bit 0: G60 error
        FAILED = 0x63,
        Unknown = -1,   // status text that is not a known flag
    }
}
