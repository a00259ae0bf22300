/*
 * Checks the colour maths that turns spectral reflectance curves into XYZ and Lab values, along
 * with the measurement-level checks built on top of it. Flat builds a curve with the same
 * reflectance at every point. Amx wraps one or more such curves in an AmxMeasurement and converts
 * it to MeasurementData. From these inputs the tests cover the white point, a grey level, gloss
 * removal at 8°, averaging of several rotations with outlier search against the AMX thresholds,
 * and the solid-colour check.
 */
using System.Collections.Generic;
using System.Linq;
using AN.Serialization.Instruments;
using AN.Serialization.Instruments.ColorCalculations;
using AN.Serialization.Instruments.Variable;
using AN.Serialization.Measurement;
using Xunit;

namespace AN.Serialization.Tests
{
    public class ColorCalculationTests
    {
        /// <summary>
        /// Percent is divided by 100, so Flat(45, 50) gives count readings of 0.5 each; start,
        /// count and step are passed on as a three-item list.
        /// </summary>
        private static ReflectionInfo Flat(int angle, double percent, int start = 400, int count = 31, int step = 10)
        {
            return new ReflectionInfo(angle, Enumerable.Repeat(percent / 100, count).ToList(), new List<int> { start, count, step });
        }

        private static MeasurementData Amx(params ReflectionInfo[] reflections)
        {
            return new AmxMeasurement { Reflections = reflections.ToList() }.GetMeasurementData();
        }

        [Fact]
        public void PerfectWhiteGivesTheD65TenDegreeWhitePoint()
        {
            var white = Flat(45, 100, 380, 41, 10);

            var xyz = new XYZ(white);
            var lab = new Lab(white);

            Assert.Equal(94.81, xyz.X, 1);
            Assert.Equal(100.0, xyz.Y, 1);
            Assert.Equal(107.30, xyz.Z, 0);
            // A perfect white matches the reference white itself, so L is 100 and a and b are
            // zero.
            Assert.Equal(100.0, lab.L, 6);
            Assert.Equal(0.0, lab.A, 6);
            Assert.Equal(0.0, lab.B, 6);
        }

        [Fact]
        public void HalfGreyGivesLightness76()
        {
            var lab = new Lab(Flat(45, 50));

            // Lab lightness is 116·(Y/Yn)^(1/3) − 16; with Y/Yn = 0.5 that is 116·0.7937 − 16 ≈
            // 76.07.
            Assert.Equal(76.07, lab.L, 2);
            Assert.Equal(0.0, lab.A, 6);
            Assert.Equal(0.0, lab.B, 6);
        }

        [Fact]
        public void GlossIsTakenOffEachReadingOnlyAtEightDegrees()
        {
            var tenNm = new Lab(Flat(8, 50), 0.032);
            var twentyNm = new Lab(Flat(8, 50, 400, 16, 20), 0.032);

            // The same gloss value lowers L at 8° but not at 45°, and a flat curve stays neutral.
            Assert.True(tenNm.L < new Lab(Flat(45, 50), 0.032).L);
            Assert.Equal(0.0, tenNm.A, 6);
            Assert.Equal(0.0, tenNm.B, 6);
            // A flat curve gives the same lightness whether it has 31 points 10 apart or 16 points
            // 20 apart.
            Assert.Equal(tenNm.L, twentyNm.L, 6);
        }

        [Fact]
        public void OutliersAreTheReadingsBeyondTheAngleThresholds()
        {
            // Eight rotations, six at 50 % and then 53 % and 56 %, each measured at 15° and 45°.
            var rotations = new[] { 50, 50, 50, 50, 50, 50, 53, 56 }.Select(p => Amx(Flat(15, p), Flat(45, p))).ToList();
            var thresholds = InstrumentType.AMX.GetThresholds();

            var average = rotations.AverageReflection();

            // The average is (6·50 + 53 + 56) / 8 = 51.125 %. Only indices 6 and 7 exceed the
            // thresholds, and index 7 (56 %) lies farthest from the mean.
            Assert.Equal(51.125 / 100, average.ReflectionData.Single(r => r.Angle == 45).Curve[0], 9);
            Assert.Equal(new[] { 6, 7 }, MeasurementBaseExtension.FindOutliers(average, rotations, thresholds));
            Assert.Equal(7, MeasurementBaseExtension.FindLargestOutlier(average, rotations, thresholds));
        }

        [Fact]
        public void NoOutlierGivesMinusOne()
        {
            var rotations = new[] { 50, 50.2, 49.9 }.Select(p => Amx(Flat(15, p), Flat(45, p))).ToList();
            var thresholds = InstrumentType.AMX.GetThresholds();
            var average = rotations.AverageReflection();

            Assert.Empty(MeasurementBaseExtension.FindOutliers(average, rotations, thresholds));
            // When no rotation is beyond the thresholds, FindLargestOutlier returns −1 instead of
            // an index.
            Assert.Equal(-1, MeasurementBaseExtension.FindLargestOutlier(average, rotations, thresholds));
        }

        [Fact]
        public void SolidColourLooksTheSameFromEveryAngle()
        {
            Assert.True(Amx(Flat(15, 40), Flat(45, 40), Flat(110, 40)).IsSolid());
            // The same reflectance at 15°, 45° and 110° counts as solid; 80/40/10 does not.
            Assert.False(Amx(Flat(15, 80), Flat(45, 40), Flat(110, 10)).IsSolid());
        }

        [Fact]
        public void SolidReportedByTheInstrumentIsTakenAsIs()
        {
            // These curves would fail the angle check, yet the instrument's IsSolid flag is still
            // the result.
            var metallic = new AmxMeasurement { IsSolid = true, Reflections = new List<ReflectionInfo> { Flat(15, 80), Flat(45, 40), Flat(110, 10) } };

            Assert.True(metallic.GetMeasurementData().IsSolid());
        }
    }
}
