/*
 * Histogram data held as a bin count and an array of values.
 */
namespace AN.Drivers.Variable.Info.Internal
{
    internal struct Histogram
    {
        public uint num_binds;
        public uint[] vals;
    }
}
