/*
 * Plain settable IReflection, the element type of measurement Reflections lists.
 */
using AN.InstrumentManager.Common.Contracts;

namespace AN.InstrumentManager.Common.DataEntities
{
    public class Reflection : IReflection
    {
        public int GeometryCode { get; set; }

        public double[] ReflectionValues { get; set; }
    }
}
