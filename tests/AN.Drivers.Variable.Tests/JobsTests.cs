/*
 * Exercises the Variable driver job by job against the SimulatedAmx class fixture: connecting,
 * measuring and downloading, white and green calibration, settings, worklist editing and
 * measurement, statistics and device type, firmware upload, error mapping, resending a damaged
 * chunk and port filtering. xUnit builds one SimulatedAmx for the class and hands it to each
 * test's constructor, so counts, settings and worklist items carry over from test to test. For
 * that reason, tests read counts before acting and assert differences, clear or replace the
 * worklist first, and put changed settings back. Two tests start their own SimulatedAmx with extra
 * options.
 */
using System;
using System.IO;
using System.Linq;
using AN.Drivers.Variable.Driver;
using AN.Drivers.Variable.Enums;
using AN.Drivers.Variable.Exceptions;
using AN.Drivers.Variable.Exceptions.DeviceErrors;
using Xunit;

namespace AN.Drivers.Variable.Tests
{
    /// <summary>
    /// The driver's jobs against one simulated AMX whose clock starts in 1999. Tests in this class run
    /// one after another (the serial port driver is a single shared instance).
    /// </summary>
    public class JobsTests : IClassFixture<SimulatedAmx>
    {
        /// <summary>
        /// This is the shared fixture; each test calls its Connect and disposes what it returns.
        /// </summary>
        private readonly SimulatedAmx _amx;

        public JobsTests(SimulatedAmx amx)
        {
            _amx = amx;
        }

        [Fact]
        public void ConnectReadsStatusCalibrationClockAndSettings()
        {
            using (var driver = _amx.Connect())
            {
                var setup = driver.CurrentConnection.InstrumentSetupInformation;
                // Comparing tuples checks all four values in one assertion and shows all of them
                // if it fails.
                Assert.Equal(("AMX0012345", "06.12.03", "AMX Pro, HW10", true), (setup.SerialNumber, setup.FirmwareVersion, setup.DeviceFullModelName, setup.IsFirmwareSupported));
                // The port name is COM followed by the fixture's port number, for example COM7 for
                // port 7.
                Assert.Equal("COM" + _amx.PortNumber, driver.CurrentConnection.PortSettings.PortName);
                // VariableConnectionComparer decides equality, and Single requires the connected
                // instrument to be the only one listed.
                Assert.Equal(driver.CurrentConnection, driver.GetInstruments().Single(), new VariableConnectionComparer());
                Assert.Equal((87m, 3.9f, true, 160), (driver.LastStatus.BatteryPercentage, driver.LastStatus.BatteryVolts, driver.LastStatus.IsAmxPro, driver.LastStatus.CatalogNumber));
                Assert.NotNull(driver.LastCalibrationStatus);
                // DateTime equality compares ticks only, so the Utc kind here is not checked
                // against the driver's value.
                Assert.Equal(new DateTime(2020, 9, 13, 12, 26, 40, DateTimeKind.Utc), driver.LastCalibrationStatus.ManufacturerLastCalibration);
                // The instrument clock started in 1999: the driver set it when it found the instrument.
                Assert.InRange((driver.GetTime() - DateTime.Now).TotalSeconds, -60, 60);
                // 480 is the value that SettingsChangeAndReadBack restores after its change, so
                // this holds in any test order.
                Assert.Equal(480, driver.LastDeviceSettings.CalibrationValidPeriodInMinutes);
                Assert.NotNull(driver.LastDeviceStatistics);
            }
        }

        [Fact]
        public void MeasureAndDownloadTheLastMeasurement()
        {
            using (var driver = _amx.Connect())
            {
                Assert.True(driver.CalibrateWhiteFirst());
                // The count is taken after the white calibration and before both measurements, and
                // the expected samples below are built from it.
                var count = driver.GetDeviceStatistics().MeasurementCount;

                var compact = driver.Measure();
                var withHistograms = driver.Measure(true);
                var downloaded = driver.DownloadLastMeasurement(true);

                // Sample n of the simulated instrument: 10 angle + point / 2 + n.
                Assert.Equal(new[] { -15, 15, 25, 45, 75, 110 }, compact.Reflections.Select(r => r.ResultingAngle));
                // This traces the sample formula for Reflections[3] (angle index 3) at point 10:
                // 10 × 3 + 10 / 2 + n = 30 + 5 + count, where n is count for this first
                // measurement.
                Assert.Equal(30 + 5 + count, compact.Reflections[3].ReflectionValues[10]);
                // 31.25 and 8.0 are exact in binary, so exact equality on the doubles is reliable.
                Assert.Equal((31.25, 8.0), (compact.BodyTemperature.Value, compact.FenbelixTexture.Glints45.Value));
                Assert.Null(compact.GetTagValue("Histograms"));
                // The second measurement is the next sample (n = count + 1), and only
                // Measure(true) carries a Histograms tag.
                Assert.Equal(30 + 5 + count + 1, withHistograms.Reflections[3].ReflectionValues[10]);
                Assert.NotNull(withHistograms.GetTagValue("Histograms"));
                // DownloadLastMeasurement returns the latest measurement, withHistograms, compared
                // on the last of the six angles.
                Assert.Equal(withHistograms.Reflections[5].ReflectionValues, downloaded.Reflections[5].ReflectionValues);
                Assert.Equal("AMX0012345", compact.Instrument.Get("SerialNumber"));
                // Both Measure calls add to the count; the download adds nothing.
                Assert.Equal(count + 2, driver.GetDeviceStatistics().MeasurementCount);
            }
        }

        [Fact]
        public void CalibrateWhiteAndGreenAndDownloadTheCalibrationMeasurements()
        {
            using (var driver = _amx.Connect())
            {
                Assert.True(driver.CalibrateWhiteFirst());
                Assert.True(driver.IsCalibrated());
                // The calibration measurement comes back through the out parameter and is checked
                // below.
                Assert.True(driver.CalibrateWhiteRepeat(out var white));
                Assert.True(driver.CalibrateGreenFirst());
                Assert.True(driver.CalibrateGreenRepeat(out var green));

                // Every value of every angle in the white measurement must be exactly 90.0.
                Assert.All(white.Reflections.SelectMany(r => r.ReflectionValues), v => Assert.Equal(90.0, v));
                Assert.Equal(20.0 + 30, green.Reflections[0].ReflectionValues[30]);
                // Downloading the FieldGreen calibration gives back the green measurement just
                // taken, compared on angle index 2.
                Assert.Equal(green.Reflections[2].ReflectionValues, driver.DownloadCalibrationMeasurement(DownloadCalibrationType.FieldGreen).Reflections[2].ReflectionValues);
                // LastGreenCheck must be within a minute of the current UTC time, so the green
                // calibration above has to update it.
                Assert.InRange((DateTime.UtcNow - driver.GetCalibrationStatus().LastGreenCheck).TotalSeconds, -60, 60);
            }
        }

        [Fact]
        public void SettingsChangeAndReadBack()
        {
            using (var driver = _amx.Connect())
            {
                Assert.True(driver.SetWorklistItemLabelsSetting("Car make", "Color code"));
                // Both calls change the shared instrument; the last line restores 480 and 10080,
                // and ConnectReadsStatusCalibrationClockAndSettings expects 480.
                Assert.True(driver.SetCalibrationDurationSettings(240, 5000));

                var settings = driver.GetDeviceSettings();
                Assert.Equal(("Car make", "Color code", 240, 5000), (settings.WorklistItemLabel1, settings.WorklistItemLabel2, settings.CalibrationValidPeriodInMinutes, settings.GreenCheckValidPeriodInMinutes));
                Assert.True(driver.SetCalibrationDurationSettings(480, 10080));
            }
        }

        [Fact]
        public void WorklistItemsAreCreatedListedRenamedReorderedDeletedAndCleared()
        {
            using (var driver = _amx.Connect())
            {
                // The list starts empty, because the shared instrument may still hold items from
                // other tests.
                Assert.True(driver.ClearWorklist());
                var door = driver.CreateWorklistItem("Door", "VW", "LA7W");
                var hood = driver.CreateWorklistItem("Hood");
                var roof = driver.CreateWorklistItem("Roof");
                // Order counts from 1, and a new item has no measurement yet.
                Assert.Equal(("Door", "VW", "LA7W", 1, false), (door.Name, door.Label1, door.Label2, door.Order, door.HasMeasurement));
                Assert.Equal(new[] { "Door", "Hood", "Roof" }, driver.GetWorklistWithoutMeasurements().Select(r => r.Name));

                // Null leaves a field unchanged: here only the name changes, and on the next line
                // only the order changes while the name stays Roof.
                Assert.Equal("Door left", driver.UpdateWorklistItem(door.Id, null, "Door left", null, null).Name);
                Assert.Equal(1, driver.UpdateWorklistItem(roof.Id, 1, null, null, null).Order);
                // Moving Roof to order 1 pushes the other two items down in their old order.
                Assert.Equal(new[] { "Roof", "Door left", "Hood" }, driver.GetWorklistWithoutMeasurements().Select(r => r.Name));

                // DeleteWorklistItem returns the items that remain, still in order.
                Assert.Equal(new[] { "Roof", "Door left" }, driver.DeleteWorklistItem(hood.Id).Select(r => r.Name));
                Assert.Throws<ArgumentException>(() => driver.CreateWorklistItem(new string('x', 31)));

                // SetWorklist replaces the whole list with the given names, in the order given,
                // and returns it.
                Assert.Equal(new[] { "Bumper", "Mirror" }, driver.SetWorklist("Bumper", "Mirror").Select(r => r.Name));
                Assert.True(driver.ClearWorklist());
                Assert.Empty(driver.GetWorklistWithoutMeasurements());
                // Even an empty list carries the instrument's serial number.
                Assert.Equal("AMX0012345", driver.GetWorklistWithoutMeasurements().SerialNumber);
            }
        }

        [Fact]
        public void WorklistMeasurementIsDownloadedWithTheItemAndTheWholeWorklist()
        {
            using (var driver = _amx.Connect())
            {
                // This replaces whatever earlier tests left behind, so Door and Hood are the only
                // items, as the later asserts require.
                driver.SetWorklist("Door", "Hood");
                var hood = driver.GetWorklistWithoutMeasurements().Single(r => r.Name == "Hood");
                Assert.True(driver.CalibrateWhiteFirst());

                // The item is measured by its Id, and Hood is the second item in the list.
                var measured = driver.PerformWorklistMeasurement(hood.Id);
                var worklist = driver.GetWorklist();

                Assert.Equal(("Hood", true), (measured.Name, measured.HasMeasurement));
                Assert.Equal(6, measured.Measurement.Reflections.Count);
                Assert.Equal(new[] { "Door", "Hood" }, worklist.Select(r => r.Name));
                // GetWorklist downloads measurements along with the items, and only Hood has one.
                Assert.Equal(new[] { false, true }, worklist.Select(r => r.HasMeasurement));
                Assert.Equal(measured.Measurement.Reflections[1].ReflectionValues, worklist[1].Measurement.Reflections[1].ReflectionValues);
                Assert.True(driver.GetWorkListItem(hood.Id).HasMeasurement);
            }
        }

        [Fact]
        public void DeviceStatisticsTypeContactAndDiagnostics()
        {
            using (var driver = _amx.Connect())
            {
                var calibrations = driver.GetDeviceStatistics().CalibrationCount;
                driver.CalibrateWhiteFirst();
                // The count rises by one for each white calibration and is checked as a difference
                // because the instrument is shared.
                Assert.Equal(calibrations + 1, driver.GetDeviceStatistics().CalibrationCount);

                Assert.Equal(AmxDeviceType.AmxPro, driver.GetDeviceType());
                Assert.True(driver.SetDeviceType(AmxDeviceType.AmxLite, 1234));
                Assert.Equal(AmxDeviceType.AmxLite, driver.GetDeviceType());
                // This puts back AmxPro, which ConnectReadsStatusCalibrationClockAndSettings
                // checks through LastStatus.IsAmxPro.
                Assert.True(driver.SetDeviceType(AmxDeviceType.AmxPro, 1234));

                Assert.True(driver.ArePinsPressed());
                Assert.True(driver.GetAreDeviceDiagnosticsOk(out var diagnostics));
                // The diagnostics text returned through the out parameter must contain
                // "spectro:ok".
                Assert.Contains("spectro:ok", diagnostics);
            }
        }

        [Fact]
        public void FirmwareImagesAreSentAndAnEmptyImageIsRefused()
        {
            // The byte cast wraps modulo 256, so i = 40 gives 280, which is stored as 24.
            var main = Enumerable.Range(0, 1300).Select(i => (byte)(i * 7)).ToArray();
            var secondary = Enumerable.Range(0, 700).Select(i => (byte)(i * 3)).ToArray();
            using (var driver = _amx.Connect())
            {
                Assert.True(driver.UpdateMainFirmware(main));
                Assert.True(driver.UpdateSecondaryFirmware(secondary));
                // An empty image and a null image are both refused with VariableException.
                Assert.Throws<VariableException>(() => driver.UpdateMainFirmware(new byte[0]));
                Assert.Throws<VariableException>(() => driver.UpdateSecondaryFirmware(null));
            }
            // These reads come after the driver is disposed, so the images the simulator stored
            // must match the accepted ones byte for byte; the refused calls did not replace them.
            Assert.Equal(main, File.ReadAllBytes(Path.Combine(_amx.StateFolder, "main.bin")));
            Assert.Equal(secondary, File.ReadAllBytes(Path.Combine(_amx.StateFolder, "secondary.bin")));
        }

        [Fact]
        public void AnErrorReplyRaisesTheMappedException()
        {
            using (var driver = _amx.Connect())
            {
                // PerformWorklistMeasurement throws the device's DeviceErrorException itself,
                // while GetWorkListItem below wraps the same device error in a CommandException
                // that names the driver command.
                var measure = Assert.Throws<DeviceErrorException>(() => driver.PerformWorklistMeasurement(250, false));
                Assert.Equal(AMXErrorCodes.ERROR_WORKLIST_REQ_FAIL, measure.Code);

                var get = Assert.Throws<CommandException>(() => driver.GetWorkListItem(250));
                Assert.Equal(DriverCommand.WorklistGetItem, get.DriverCommand);
                // Assert.IsType also returns the cast exception, so its Code can be read.
                Assert.Equal(AMXErrorCodes.ERROR_WORKLIST_REQ_FAIL, Assert.IsType<DeviceErrorException>(get.InnerException).Code);
            }
        }

        [Fact]
        public void ADamagedChunkIsAskedForAgain()
        {
            // This is a separate simulator started with --damage-once; the test's name states what
            // it checks, and the shared fixture is left untouched.
            using (var amx = new SimulatedAmx("--damage-once"))
            using (var driver = amx.Connect())
            {
                Assert.True(driver.CalibrateWhiteRepeat(out var white));
                // 6 × 31 = 186 values must all be exactly 90.0, so no damaged value survives in
                // the result.
                Assert.Equal(6 * 31, white.Reflections.SelectMany(r => r.ReflectionValues).Count(v => v == 90.0));
            }
        }

        [Fact]
        public void APortFilterListsOnlyTheInstrumentOnThatPort()
        {
            using (var second = new SimulatedAmx("--serial AMX0067890"))
            using (var driver = new DriverAMX())
            {
                // Both ports are registered with the shared PortScanner, so the driver sees two
                // instruments: the fixture's and the second one with its own serial number.
                PortScanner.Instance.AddOrUpdateSerialPort(_amx.Port);
                PortScanner.Instance.AddOrUpdateSerialPort(second.Port);
                Assert.NotNull(driver.GetInstrument(_amx.PortNumber));
                Assert.NotNull(driver.GetInstrument(second.PortNumber));
                Assert.Equal(2, driver.GetInstruments().Count());

                // Filtered by the second port's name, the list must hold only the second
                // instrument.
                var found = driver.GetInstruments(false, false, "COM" + second.PortNumber).Single();
                Assert.Equal(second.PortNumber, found.PortSettings.PortNumber);
            }
        }
    }
}
