/*
 * Distinguishes a device being plugged in from a device being removed.
 */
namespace AN.Drivers.Variable.Driver
{
    public enum EventType
    {
        Insertion, Removal
    }
}
