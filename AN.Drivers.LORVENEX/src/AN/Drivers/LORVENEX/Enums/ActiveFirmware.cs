namespace AN.Drivers.LORVENEX.Enums
{
    /// <summary>
    /// Unknown is -1 so it cannot clash with any firmware id, and those ids start at 0.
    /// </summary>
    public enum ActiveFirmware
    {
        /// <summary>
        /// Invalid instrument type
        /// </summary>
        Unknown = -1,    
        Bootloader = 0x00,
        Service = 0x01,
        Customer = 0x02,
    }
}
