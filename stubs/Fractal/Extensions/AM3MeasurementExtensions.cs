// Stand-in for the Fractal instrument SDK, which can't be had here. This file: tells a solid
// colour from an effect paint by how much its reflectance changes with the angle.
using System;
using System.Globalization;
using System.Linq;
using SELROTEC.DDC.Fractal.Instruments;

namespace SELROTEC.DDC.Fractal.Extensions
{
    public static class AM3MeasurementExtensions
    {
        /// <summary>
        /// Flop = (mean reflectance at the smallest angle - at the largest) / mean at 45 degrees
        /// (or over all geometries). A solid colour keeps its reflectance over the angles; the
        /// probability of solid falls from 1 to 0 around a flop of 0.3. solidProbabilityWhenFalse
        /// is the probability of the verdict "not solid".
        /// </summary>
        public static bool IsSolid(this AM3Measurement measurement, out double solidProbability, out double solidProbabilityWhenFalse)
        {
            var means = measurement.Measurement.Geometries
                .Where(g => g.Values.Any())
                .Select(g => new { Angle = Angle(g.Geometry), Mean = g.Values.Average(v => v.Value) })
                .OrderBy(g => g.Angle)
                .ToList();
            var reference = means.Where(g => g.Angle == 45).Select(g => g.Mean).DefaultIfEmpty(means.Average(g => g.Mean)).First();
            var flop = reference > 0 ? (means.First().Mean - means.Last().Mean) / reference : 0;

            solidProbability = 1 / (1 + Math.Exp(20 * (flop - 0.3)));
            solidProbabilityWhenFalse = 1 - solidProbability;
            return solidProbability >= 0.5;
        }

        private static int Angle(string geometry)
        {
            var end = geometry.IndexOf("as", StringComparison.Ordinal);
            return int.Parse(end < 0 ? geometry : geometry.Substring(0, end), CultureInfo.InvariantCulture);
        }
    }
}
