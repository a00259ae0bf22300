/*
 * Computes XYZ tristimulus sums from a ReflectionInfo's reflectance values and its three weight
 * rows, plus each sum divided by its row's weight total, which Lab consumes.
 */
using System;
using System.Linq;

namespace AN.Serialization.Instruments.ColorCalculations
{
    public class XYZ
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double Xnorm { get; }
        public double Ynorm { get; }
        public double Znorm { get; }

        public XYZ(ReflectionInfo info, double gloss = 0.032)
        {
            var weights = info.GetWeights();

            var values = new double[3];

            const Int32 nSpecAngleGlanz = 8;
            // Only a resulting angle of 8 or -8 has the gloss value subtracted from every
            // reflectance; other angles subtract zero.
            var specularReflection = Math.Abs(info.ResultingAngle) == nSpecAngleGlanz ? gloss : 0;

            for (int i = 0; i < values.Length; i++)
            {
                // Each of the first three weight rows needs at least as many entries as
                // ReflectionValues, or indexing throws.
                for (int j = 0; j < info.ReflectionValues.Count; j++)
                {
                    values[i] += weights[i][j] * (info.ReflectionValues[j] - specularReflection);
                }
            }

            X = values[0];
            Y = values[1];
            Z = values[2];

            // A row summing to zero yields infinity or NaN instead of an exception; with every
            // reflectance 1, no gloss, and one weight per value, each norm is 1.
            Xnorm = values[0] / weights[0].Sum();
            Ynorm = values[1] / weights[1].Sum();
            Znorm = values[2] / weights[2].Sum();
        }

        public XYZ(double x, double y, double z, double xnorm, double ynorm, double znorm)
        {
            X = x;
            Y = y;
            Z = z;

            Xnorm = xnorm;
            Ynorm = ynorm;
            Znorm = znorm;
        }

        public override string ToString()
        {
            return String.Format("{0}, {1}, {2}", X, Y, Z);
        }
    }
}
