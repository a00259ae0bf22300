/*
 * NotConnected is 0, so an unset value reads as NotConnected.
 */
namespace AN.InstrumentManager.Common.Enums
{
    public enum ConnectionStateError
    {
        NotConnected = 0,
        NotAdminRights,
        DriverNotInstalled,
        NoError
    }
}
