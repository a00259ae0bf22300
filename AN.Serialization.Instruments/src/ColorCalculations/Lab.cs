/*
 * Converts normalized XYZ tristimulus values to CIE L*a*b* coordinates, or builds them from a
 * ReflectionInfo by first computing XYZ with a gloss correction; components cannot change after
 * construction.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace AN.Serialization.Instruments.ColorCalculations
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class Lab
    {
        private const double XYZFactor = 0.008856451679035631;
        public double L { get; }
        public double A { get; }
        public double B { get; }

        public Lab(double l, double a, double b)
        {
            L = l;
            A = a;
            B = b;
        }

        public Lab(XYZ xyz)
        {
            // Each axis takes a cube root above the threshold and a linear segment below it; for
            // example, all norms 1 give f = 1, so L = 100, A = 0, B = 0, while Ynorm 0 gives fy =
            // 16/116 and L = 0.
            var fx = xyz.Xnorm > XYZFactor ? Math.Pow(xyz.Xnorm, 1 / 3D) : (7.787037037037037 * xyz.Xnorm) + (16.0 / 116.0);
            var fy = xyz.Ynorm > XYZFactor ? Math.Pow(xyz.Ynorm, 1 / 3D) : (7.787037037037037 * xyz.Ynorm) + (16.0 / 116.0);
            var fz = xyz.Znorm > XYZFactor ? Math.Pow(xyz.Znorm, 1 / 3D) : (7.787037037037037 * xyz.Znorm) + (16.0 / 116.0);

            L = 116 * fy - 16;
            A = 500 * (fx - fy);
            B = 200 * (fy - fz);
        }

        public Lab(ReflectionInfo info, double gloss = 0.032)
            : this(new XYZ(info, gloss))
        {
        }

        public override string ToString()
        {
            return String.Format("{0}, {1}, {2}", L, A, B);
        }
    }
}
