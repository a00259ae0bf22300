/*
 * Names the kinds of link an instrument connection can use.
 */
namespace AN.InstrumentManager.Common.Enums
{
    public enum ConnectionType
    {
        None,
        USB,
        Network,
        WiFi 
    }
}
