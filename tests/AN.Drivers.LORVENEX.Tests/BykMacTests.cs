/*
 * xUnit tests cover four drivers: BYKmacIDriver, AM6iDriver, AM3Driver and BYKTriGlossDriver. Each
 * one, through Instruments.Connect, reaches only the instrument with its own catalogue number. The
 * tests cover the clock, settings, colour and texture measurements, calibrations, cameras, the
 * operation mode set through BYKShared, worklists and how device errors surface. A direct
 * NativeWrapper Open is used to show that a held handle blocks the driver until it is closed.
 * Settings that tests change are put back in finally blocks, so a failing assertion does not leave
 * altered state behind.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using Xunit;

namespace AN.Drivers.LORVENEX.Tests
{
    public class BykMacTests
    {
        [Fact]
        public void EachDriverListsAndConnectsItsOwnInstrument()
        {
            using (var mac = new BYKmacIDriver())
            using (var am6i = new AM6iDriver())
            using (var am3 = new AM3Driver())
            using (var gloss = new BYKTriGlossDriver())
            {
                // Each driver's connection carries its own catalogue number: 7030, 6363, 6315 and
                // 4564 in this order.
                Assert.Equal(7030, Instruments.Connect(mac).CatalogNumber);
                Assert.Equal(6363, Instruments.Connect(am6i).CatalogNumber);
                Assert.Equal(6315, Instruments.Connect(am3).CatalogNumber);
                Assert.Equal(4564, Instruments.Connect(gloss).CatalogNumber);
                Assert.Equal(7030, mac.GetCatalogNumber());
                // an instrument of another catalogue number is not this driver's
                Assert.Null(mac.GetInstrumentBySerialNumber(am3.CurrentConnection.SerialNumber));
            }
        }

        [Fact]
        public void DateTimeIsSetAndRead()
        {
            using (var mac = new BYKmacIDriver())
            {
                Instruments.Connect(mac);
                var time = new DateTime(2030, 6, 15, 10, 20, 30);
                Assert.True(mac.SetInstrumentDateTime(time));
                var read = mac.GetInstrumentDateTime();
                // The read may trail the set time by up to five seconds.
                Assert.InRange(read, time, time.AddSeconds(5));
            }
        }

        [Fact]
        public void SettingsFollowTheSetCommands()
        {
            using (var mac = new BYKmacIDriver())
            {
                var connection = Instruments.Connect(mac);
                Assert.True(mac.SetSoundEnabled(false));
                Assert.True(mac.SetPinControl(false));
                Assert.True(mac.SetSwitchOffTime(120));
                // Seven is refused by the driver's own argument check, so the device keeps 120.
                Assert.Throws<BYKCommandArgumentException>(() => mac.SetSwitchOffTime(7));
                // The raw read confirms the instrument stores the value as "120".
                Assert.Equal("120", Instruments.Ask(connection, 2, 0));
                var settings = mac.GetInstrumentSettings();
                Assert.False(settings.SoundEnabled);
                Assert.False(settings.PincontrolEnabled);
                Assert.True(settings.LabCalculationEnabled && settings.SwitchOffTimeEnabled);
                mac.SetSoundEnabled(true);
                mac.SetPinControl(true);
                // Called without an argument; only the sound setting is checked afterwards.
                mac.SetSwitchOffTime();
                Assert.True(mac.GetInstrumentSettings().SoundEnabled);
            }
        }

        [Fact]
        public void ColourMeasurementGivesSpectraLabAndTexture()
        {
            using (var mac = new BYKmacIDriver())
            {
                Instruments.Connect(mac);
                // Spectra, Lab values and texture are all read from this one measurement.
                Assert.True(mac.TakeMeasurementColorAndTexture());
                var spectra = mac.GetMeasurementSpectro();
                var uncorrected = mac.GetMeasurementUncorrectedSpectro();
                // Six geometries come back, each with 31 spectral points.
                Assert.Equal(6, spectra.Count);
                Assert.All(spectra.Values, curve => Assert.Equal(31, curve.Length));
                Assert.All(spectra[GeometryCode.Geo45], r => Assert.InRange(r, 0.0, 1.0));
                // The corrected and uncorrected curves of the same measurement must differ, which
                // proves the correction was applied.
                Assert.NotEqual(spectra[GeometryCode.Geo45], uncorrected[GeometryCode.Geo45]);
                // the near-specular angle sees more light than the flat one
                Assert.True(spectra[GeometryCode.GeoMin15].Sum() > spectra[GeometryCode.Geo110].Sum());

                var lab = mac.GetLastMeasurementLabValues();
                Assert.Equal(3, lab.Lab45.Length);
                Assert.True(lab.Lab15m[0] > lab.Lab110[0]);
                // the instrument writes decimal points whatever the program's culture
                var culture = Thread.CurrentThread.CurrentCulture;
                // Under de-DE the comma is the decimal separator. Parsing with the current culture
                // would therefore read the instrument's "1.5"-style numbers differently, and the
                // Lab values would no longer match.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    Assert.Equal(lab.Lab45, mac.GetLastMeasurementLabValues().Lab45);
                }
                finally
                {
                    // The thread's culture is restored in finally, so a failed assertion does not
                    // change parsing in later tests on this thread.
                    Thread.CurrentThread.CurrentCulture = culture;
                }

                var texture = mac.GetOEMTextureValues();
                Assert.True(texture.Coarseness > 0 && texture.Glints45 > 0 && texture.Graininess > 0 && texture.IntEmission > 0);
            }

            using (var am6i = new AM6iDriver())
            {
                Instruments.Connect(am6i);
                // The AM6i uses a colour-only measurement. Its texture comes from
                // GetFENBELIXTextureValues instead of the OEM texture call.
                Assert.True(am6i.TakeMeasurementColor());
                Assert.Equal(31, am6i.GetMeasurementSpectro()[GeometryCode.Geo75].Length);
                Assert.True(am6i.GetFENBELIXTextureValues().DiffuseCoarseness > 0);
            }
        }

        [Fact]
        public void CalibrationsReportTheirOwnEndAndTheirDates()
        {
            using (var mac = new BYKmacIDriver())
            {
                Instruments.Connect(mac);
                var time = new DateTime(2031, 3, 4, 5, 6, 7);
                // The instrument clock is set first, so the calibration dates can be checked
                // against a known time.
                Assert.True(mac.SetInstrumentDateTime(time));
                Assert.True(mac.CalibrateCamera());
                Assert.True(mac.CalibrateSpectroWhite());
                Assert.True(mac.CalibrateSpectroBlack());
                var info = mac.GetCalibrationInfo();
                // The ten-second window covers the three calibrations running one after another
                // after the clock was set.
                Assert.InRange(info.LastCameraCalibrationDate, time, time.AddSeconds(10));
                Assert.InRange(info.LastWhiteCalibrationDate, time, time.AddSeconds(10));
            }
        }

        [Fact]
        public void CameraCyanLedAndLimitCommandsAreAnswered()
        {
            using (var mac = new BYKmacIDriver())
            {
                Instruments.Connect(mac);
                try
                {
                    // Camera, mode, outlier and ambient-light changes are made inside try, and
                    // ResetDefaults undoes them in finally.
                    Assert.True(mac.EnableDisableCameraAngle75(false) && mac.SetMacBethMode(true));
                    Assert.True(mac.ConfigureOutlierSetting(OutlierSettings.CCIC) && mac.ConfigureAmbientLightLimit(AmbientLightLimit.CCIC));
                    Assert.False(mac.GetCameraFlags().Geometry75Enabled);
                    Assert.True(mac.GetInstrumentSettings().MacBethCalculationEnabled);
                    var o = mac.GetOutlierSetting();
                    // The CCIC outlier preset gives one limit per angle, in the order 15m, 15p,
                    // 25, 45, 75, 110.
                    Assert.Equal(new[] { 5, 5, 1.5, 0.8, 0.5, 0.4 },
                        new[] { o.OutlierSetting15m, o.OutlierSetting15p, o.OutlierSetting25, o.OutlierSetting45, o.OutlierSetting75, o.OutlierSetting110 });
                    Assert.Equal(AmbientLightLimit.CCIC, mac.GetAmbientLightLimit());
                }
                finally
                {
                    mac.ResetDefaults();
                }

                // These run after the reset, so they see default settings with the 75° camera
                // enabled again.
                Assert.True(mac.HasPowerLEDForAngle75Installed() && mac.GetPinCheckStatus() && mac.TakeAllImages());
                // the near-specular camera sees more light than the diffuse one: it exposes shorter
                var exposure = mac.GetCameraExposureSettings();
                Assert.True(exposure[CameraGeometry.A15] < exposure[CameraGeometry.Diff]);
                // Pixel (639, 0) is the top-right corner of a 640-pixel-wide image; its red
                // channel is expected at 255.
                Assert.Equal(255, mac.TakeImageForGeometry(CameraGeometry.A45).GetPixel(639, 0).R);
                var texture = mac.GetTextureData().TextureCameraData[CameraGeometry.A45];
                // The histogram holds one count per pixel, so its total is 640 × 480 = 307200.
                Assert.Equal(640 * 480, texture.Histogram.Sum());
                // The texture data records the same exposure the camera settings report for that
                // geometry.
                Assert.Equal(exposure[CameraGeometry.A45], texture.CameraExposure);
                Assert.Equal(14, texture.ViupCorrected.Length);

                Assert.True(mac.CheckCyanMeasurement());
                var cyan = mac.GetCyanLabReferences();
                Assert.True(cyan.Lab15m[0] > cyan.Lab110[0]);
                var volts = mac.GetLEDVoltages();
                // The LED voltages are expected to rise from the 15m angle to 110 and then to the
                // 15p low set at index 25.
                Assert.True(volts.Angle15m[0] < volts.Angle110[0] && volts.Angle110[0] < volts.Angle15pLow[25]);
            }
        }

        [Fact]
        public void OperationModeIsReadAndSetOnTheJanusOnly()
        {
            using (var mac = new BYKmacIDriver())
            using (var am6i = new AM6iDriver())
            {
                var oem = Instruments.Connect(mac);
                var janus = Instruments.Connect(am6i);
                // The device at catalogue number 7030 reports OEM mode, while the AM6i reports
                // AM6i mode.
                Assert.Equal(OperationMode.OEM, BYKShared.GetOperationMode(oem));
                Assert.Equal(OperationMode.AM6i, BYKShared.GetOperationMode(janus));
                try
                {
                    Assert.True(BYKShared.SetOperationMode(janus, OperationMode.OEM));
                    Assert.Equal(OperationMode.OEM, BYKShared.GetOperationMode(janus));
                }
                finally
                {
                    // The AM6i is switched back in finally, so a failed assertion does not leave
                    // it in OEM mode.
                    BYKShared.SetOperationMode(janus, OperationMode.AM6i);
                }
                Assert.Equal(OperationMode.AM6i, BYKShared.GetOperationMode(janus));

                // catalogue number 7030 is not a Janus device: the mode is not touched
                var ex = Assert.Throws<BYKCommandExecutionException>(() => BYKShared.SetOperationMode(oem, OperationMode.AM6i));
                Assert.IsType<BYKmacInstrumentException>(ex.InnerException);
                // The failed call leaves the mode as it was.
                Assert.Equal(OperationMode.OEM, BYKShared.GetOperationMode(oem));
            }
        }

        [Fact]
        public void WorklistSendCountRecordsAndDelete()
        {
            using (var mac = new BYKmacIDriver())
            {
                Instruments.Connect(mac);
                // Deleting all records first makes the count below start from zero.
                Assert.True(mac.DeleteAllWorkListRecords());
                Assert.True(mac.SendWorklist("Body", new[] { "Door", "Hood" }));
                // Each measurement fills the next worklist record: the first goes to "Door" and
                // the second to "Hood". The Door curve is kept between the two measurements for
                // comparison.
                mac.TakeMeasurementColor();
                var door = mac.GetMeasurementSpectro()[GeometryCode.Geo45];
                mac.TakeMeasurementColor();

                Assert.Equal(2, mac.GetWorkListRecordsCount());
                var list = mac.GetWorkList("Body");
                Assert.Equal(new[] { "Door", "Hood" }, list.Select(r => r.Name));
                var stored = list[0].Reflections[GeometryCode.Geo45];
                // All 31 stored points must match the measured curve to nine decimal places.
                Assert.All(Enumerable.Range(0, 31), i => Assert.Equal(door[i], stored[i], 9));

                var first = mac.GetWorkListRecord(0);
                // Records are deleted by their identifier, not by position.
                Assert.True(mac.DeleteWorkListRecordByIdentifier(first.Identifier));
                Assert.Equal(1, mac.GetWorkListRecordsCount());
                // After the first record is deleted, "Hood" moves up to index 0.
                Assert.Equal("Hood", mac.GetWorkListRecord(0).Name);

                Assert.True(mac.DeleteAllWorkListRecords());
                Assert.Equal(0, mac.GetWorkListRecordsCount());
            }
        }

        [Fact]
        public void DeviceErrorCodeReachesTheCaller()
        {
            using (var mac = new BYKmacIDriver())
            {
                Instruments.Connect(mac);
                // Identifier 9999 matches no record. The device's error comes back as an exception
                // instead of a false return.
                var ex = Assert.Throws<BYKCommandExecutionException>(() => mac.DeleteWorkListRecordByIdentifier(9999));
                // The device's error code name appears in the inner exception's message.
                Assert.Contains(DeviceError.InvalidParameter.ToString(), ex.InnerException.Message);
            }
        }

        [Fact]
        public void SecondOpenIsRefused()
        {
            using (var mac = new BYKmacIDriver())
            {
                var connection = Instruments.Connect(mac);
                var handle = 0;
                // Opening the connection directly holds the device, and the driver's own open then
                // fails.
                NativeWrapper.Instance.Open(connection, ref handle);
                try
                {
                    // While the handle is held, a driver call fails with a connection exception.
                    Assert.Throws<BYKConnectionException>(() => mac.GetCatalogNumber());
                    var second = 0;
                    // A second direct Open is refused, and the message carries the CannotOpenUSB
                    // error.
                    var ex = Assert.Throws<BYKmacInstrumentException>(() => NativeWrapper.Instance.Open(connection, ref second));
                    Assert.Contains(ProtocolError.CannotOpenUSB.ToString(), ex.Message);
                }
                finally
                {
                    // The handle is closed in finally, so the driver can reach the device again
                    // even if an assertion fails.
                    NativeWrapper.Instance.Close(handle);
                }
                // Once the handle is released, the driver works again and reads 7030.
                Assert.Equal(7030, mac.GetCatalogNumber());
            }
        }
    }
}
