namespace AN.Drivers.LORVENEX.Enums
{
    /// <summary>
    /// Return codes of the bykusbcom.dll functions; any other value carries a ProtocolError in its
    /// low 16 bits and a DeviceError in its high 16 bits.
    /// </summary>
    public enum ErrorCodes : uint
    {
        Ok = 0
    }
}
