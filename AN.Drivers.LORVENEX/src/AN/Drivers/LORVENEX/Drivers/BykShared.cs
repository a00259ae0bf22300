/*
 * Holds one process-wide lock object, created once by the static constructor, that callers share
 * to serialize driver access.
 */
namespace AN.Drivers.LORVENEX.Drivers
{
    public static class BykShared
    {
        public static object Lock { get; private set; }

        static BykShared()
        {
            Lock = new object();
        }
    }
}
