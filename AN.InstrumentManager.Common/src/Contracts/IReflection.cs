/*
 * One geometry code with its array of reflection values.
 */
namespace AN.InstrumentManager.Common.Contracts
{
    public interface IReflection
    {
        int GeometryCode { get; set; }

        double[] ReflectionValues { get; set; }
    }
}
