/*
 * xUnit tests run AM3Driver against an instrument that Instruments.Connect opens. That call
 * returns a connection whose serial number and raw settings the tests compare with the driver's
 * answers. Instruments.Ask reads a value straight from the connection, bypassing the driver's
 * parsing. Tests that change settings restore them in finally blocks with SetChineseMode(false)
 * and ResetDefaults. A failed assertion therefore still leaves default settings for the next test.
 * Reads of last-measurement values come only after TakeMeasurement.
 */
using System;
using System.Linq;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using Xunit;

namespace AN.Drivers.LORVENEX.Tests
{
    public class Am3Tests
    {
        [Fact]
        public void InstrumentInfoVersionDateSettingsAndTemperatures()
        {
            using (var am3 = new AM3Driver())
            {
                // The connection's serial number is the reference the driver's own info must
                // match.
                var connection = Instruments.Connect(am3);
                var info = am3.GetInstrumentInfo();
                Assert.Equal(connection.SerialNumber, info.SerialNumber);
                Assert.Equal("6315", info.CatalogNumber);
                Assert.Equal(ActiveFirmware.Customer, info.ActiveFirmware);
                Assert.Equal("3.1", info.MechOpticsVersion);
                var version = am3.GetVersionInfo();
                Assert.Equal(new[] { 2, 5, 17 }, new[] { version.FirmwareMajor, version.FirmwareMinor, version.FirmwareRevision });

                var time = new DateTime(2029, 2, 3, 4, 5, 6);
                Assert.True(am3.SetInstrumentDateTime(time));
                // The five-second window allows for the instrument clock moving on between the set
                // and the read.
                Assert.InRange(am3.GetInstrumentDateTime(), time, time.AddSeconds(5));

                var settings = am3.GetInstrumentSettings();
                Assert.True(settings.PincontrolEnabled && settings.SoundEnabled);
                Assert.False(settings.AutoFireEnabled);

                // The temperatures belong to the last measurement, so a measurement has to be
                // taken before they are read.
                am3.TakeMeasurement();
                Assert.InRange(am3.GetUnitTemperatureLastMeasurement(), 23.0, 23.5);
                Assert.InRange(am3.GetSurfaceTemperatureLastMeasurement(), 21.5, 22.0);
            }
        }

        [Fact]
        public void SwitchOffTimeDisplaySettingsChineseModeAndCalibrationsAreTaken()
        {
            using (var am3 = new AM3Driver())
            {
                var connection = Instruments.Connect(am3);
                try
                {
                    // 120 is accepted while 7 is refused with an argument exception before
                    // anything reaches the device.
                    Assert.True(am3.SetSwitchOffTime(120));
                    Assert.Throws<BYKCommandArgumentException>(() => am3.SetSwitchOffTime(7));
                    // Reading the raw setting back shows that the instrument itself holds "120",
                    // not just the driver.
                    Assert.Equal("120", Instruments.Ask(connection, 2, 0));
                    Assert.True(am3.SetAutoFireControl(true) && am3.SetDisplayValuesControl(false) && am3.SetInputSampleNameControl(false));
                    var settings = am3.GetInstrumentSettings();
                    Assert.True(settings.SwitchOffTimeEnabled && settings.AutoFireEnabled);
                    Assert.False(settings.DisplayValuesControlEnabled || settings.InputNameControlEnabled);
                    Assert.True(am3.SetChineseMode(true) && am3.GetChineseMode() && am3.GetPinCheckStatus());
                    Assert.True(am3.CalibrateSpectroWhite() && am3.CalibrateSpectroBlack() && am3.CheckCyanMeasurement());
                }
                finally
                {
                    // Cleanup runs even if an assertion above fails. It undoes Chinese mode and
                    // then resets the remaining settings.
                    am3.SetChineseMode(false);
                    am3.ResetDefaults();
                }
                // After ResetDefaults, auto fire is off again, matching the default checked in the
                // first test.
                Assert.False(am3.GetInstrumentSettings().AutoFireEnabled);
            }
        }

        [Fact]
        public void MeasurementSpectrumIsCorrectedByBernsAndPeterson()
        {
            using (var am3 = new AM3Driver())
            using (var raw = new AM3Driver(disableCorrection: true))
            {
                Instruments.Connect(am3);
                Instruments.Connect(raw);
                Assert.True(am3.TakeMeasurement());
                var corrected = am3.GetMeasurementSpectro();
                var r = raw.GetMeasurementSpectro()[GeometryCode.Geo45];
                // The corrected result holds three geometries.
                Assert.Equal(3, corrected.Count);
                Assert.True(corrected.ContainsKey(GeometryCode.Geo25) && corrected.ContainsKey(GeometryCode.Geo110));

                // 550 nm at 45°: B0..B4 of the AM3 table. The stand-in's curve is a sine of period 30
                // samples about its mean, so its derivatives are exact: r' = w (r[i+1] - r[i-1]) / (2 sin w)
                // and r'' = -w² (r[i] - mean); the five-point estimates may differ by rounding only.
                double b0 = 0.000434011991117502, b1 = 1.12822044277793, b2 = -0.043971373673677,
                       b3 = -0.0381622710542126, b4 = -0.385722344581472;
                var i = 15;
                var w = 2 * Math.PI / 30;
                var slope = w * (r[i + 1] - r[i - 1]) / (2 * Math.Sin(w));
                // Averaging the first 30 samples covers exactly one period, so the sine cancels
                // and leaves its mean. The curvature is then -w² times the sample's distance from
                // that mean.
                var curvature = -w * w * (r[i] - r.Take(30).Average());
                // The correction model traced at one sample is B0 + B1·r + B2·(1−r)·r + B3·r′ +
                // B4·r″.
                var expected = b0 + b1 * r[i] + b2 * (1 - r[i]) * r[i] + b3 * slope + b4 * curvature;
                // The ±1e-4 band absorbs the rounding of the driver's five-point derivative
                // estimates compared with the exact sine derivatives.
                Assert.InRange(corrected[GeometryCode.Geo45][i], expected - 1e-4, expected + 1e-4);
            }
        }

        [Fact]
        public void WorklistAndCarListAreSentAndDeleted()
        {
            using (var am3 = new AM3Driver())
            {
                Instruments.Connect(am3);
                // Clearing first makes the counts below independent of records left on the device.
                Assert.True(am3.DeleteWorklistItems());
                Assert.True(am3.SendWorkListRecords("Shop", new[] { "Door", "Hood" }));
                Assert.Equal(2, am3.GetWorkListRecordsCount());
                var list = am3.GetWorkList();
                Assert.Equal("Shop", list.WorkListName);
                // Records come back in the order they were sent.
                Assert.Equal(new[] { "Door", "Hood" }, list.Select(r => r.Name));
                Assert.True(am3.DeleteWorklistItems());
                Assert.Equal(0, am3.GetWorkListRecordsCount());

                Assert.True(am3.SendCarListRecords(new[] { "Volvo", "Fiat" }));
                Assert.True(am3.DeleteCarlistItems());

                // Lists that fill the device: each send leaves one slot fewer, with one item fewer to go.
                var full = Enumerable.Range(1, 50).Select(i => "Panel " + i).ToArray();
                // Fifty records fill the device; the count afterwards confirms every one arrived.
                Assert.True(am3.SendWorkListRecords("Shop", full));
                Assert.Equal(50, am3.GetWorkListRecordsCount());
                Assert.True(am3.DeleteWorklistItems());
                // The same fifty names are also accepted as a car list.
                Assert.True(am3.SendCarListRecords(full));
                Assert.True(am3.DeleteCarlistItems());
            }
        }

        [Fact]
        public void CalibrationIntervalAndQCalCheckDate()
        {
            using (var am3 = new AM3Driver())
            {
                Instruments.Connect(am3);
                Exception failure = null;
                // The handler keeps the last failure the driver reports. The driver returns false
                // instead of throwing, so the event is the only place the cause can be seen.
                am3.CommandExecutionFailed += e => failure = e.Exception;
                // With 400 the set call fails, and the reported exception wraps an
                // OverflowException. If the event never fired, failure would still be null and the
                // next line would throw.
                Assert.False(am3.SetCalibrationInterval(0, 400));
                Assert.IsType<OverflowException>(failure.InnerException);
                Assert.True(am3.SetCalibrationInterval(14, 7));
                var info = am3.GetCalibrationInfo();
                Assert.Equal(14, info.CalibrationInterval);
                Assert.Equal(7, info.CyanCheckInterval);
                Assert.True(info.CalibrationStatus);

                Assert.True(am3.SetQcalCheckDate());
                // The QCal check is due two days after the instrument's current time.
                var due = am3.GetInstrumentDateTime().AddDays(2);
                // The window reaches five seconds back, because the instrument time is read after
                // the check date was set.
                Assert.InRange(am3.GetQcalCheckDate(), due.AddSeconds(-5), due);
            }
        }
    }
}
