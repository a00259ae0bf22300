/*
 * Drives BYKTriGlossDriver against the simulated instrument that Instruments.Connect finds,
 * covering a combined gloss and thickness measurement, gloss and thickness calibration, and the
 * error for an unknown command code. Each test opens its own driver in a using block, so the
 * driver is disposed when the test ends. The assembly-wide DisableTestParallelization setting in
 * Instruments.cs makes these tests run one at a time.
 */
using System;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;
using Xunit;

namespace AN.Drivers.LORVENEX.Tests
{
    public class TriGlossTests
    {
        [Fact]
        public void GlossAndThicknessAreMeasuredAndKeptAsLastValues()
        {
            using (var gloss = new BYKTriGlossDriver())
            {
                var connection = Instruments.Connect(gloss);
                Assert.Equal(connection.SerialNumber, gloss.GetInstrumentInfo().SerialNumber);
                var values = gloss.Measure(ThicknessMode.NonFerro);
                Assert.Equal(GlossGeometry.G20_60_85, values.GlossGeometry);
                // Gloss60 and Thickness are nullable, so .Value throws if the driver left either
                // one null, and the test fails there.
                Assert.InRange(values.Gloss60.Value, 75.0, 80.0);
                Assert.Equal(ThicknessMode.NonFerro, values.ThicknessMode);
                Assert.InRange(values.Thickness.Value, 35.0, 42.0);

                var last = gloss.GetLastMeasurementValues();
                // GetLastMeasurementValues has to give back the values of the Measure call just
                // made, compared here field by field.
                Assert.Equal(values.Gloss20, last.Gloss20);
                Assert.Equal(values.Gloss85, last.Gloss85);
                Assert.Equal(values.Thickness, last.Thickness);
            }
        }

        [Fact]
        public void CalibrationIsReported()
        {
            using (var gloss = new BYKTriGlossDriver())
            {
                Instruments.Connect(gloss);
                Assert.True(gloss.Calibrate());
                Assert.True(gloss.CalibrateThickness(ThicknessMode.Ferro, CalibrationThicknessMode.Zero));
                var info = gloss.GetCalibrationInfo();
                Assert.Equal(BYKTriGlossStatusFlag.OK, info.Gloss60CalibrationFlag);
                Assert.Equal(BYKTriGlossStatusFlag.OK, info.ThicknessFeroCalibrationFlag);
                // The window is one day either side of now, so the check passes whether the
                // instrument reports local time or UTC.
                Assert.InRange(info.LastCalibration.Value, DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddDays(1));
            }
        }

        [Fact]
        public void UnknownCommandCodeIsAnError()
        {
            using (var gloss = new BYKTriGlossDriver())
            {
                Instruments.Connect(gloss);
                var ex = Assert.Throws<BYKCommandExecutionException>(() => gloss.SendCommand("999"));
                // The device's own error arrives as the inner exception of
                // BYKCommandExecutionException, and its message has to contain the name of the
                // enum member.
                Assert.Contains(DeviceError.InvalidCommand.ToString(), ex.InnerException.Message);
            }
        }
    }
}
