using System;
using System.Linq;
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
        public void InstrumentAndVersionInfo()
        {
            using (var mac = new BYKmacIDriver())
            {
                var connection = Instruments.Connect(mac);
                var info = mac.GetInstrumentInfo();
                Assert.Equal(connection.SerialNumber, info.SerialNumber);
                Assert.Equal("7030", info.CatalogNumber);
                Assert.Equal(ActiveFirmware.Customer, info.ActiveFirmware);
                Assert.Equal("4.12.3.1.5", mac.GetVersionInfo().ToFormattedString());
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
                Assert.InRange(read, time, time.AddSeconds(5));
            }
        }

        [Fact]
        public void SettingsFollowTheSetCommands()
        {
            using (var mac = new BYKmacIDriver())
            {
                Instruments.Connect(mac);
                Assert.True(mac.SetSoundEnabled(false));
                Assert.True(mac.SetPinControl(false));
                var settings = mac.GetInstrumentSettings();
                Assert.False(settings.SoundEnabled);
                Assert.False(settings.PincontrolEnabled);
                Assert.True(settings.LabCalculationEnabled);
                mac.SetSoundEnabled(true);
                mac.SetPinControl(true);
                Assert.True(mac.GetInstrumentSettings().SoundEnabled);
            }
        }

        [Fact]
        public void Temperatures()
        {
            using (var mac = new BYKmacIDriver())
            {
                Instruments.Connect(mac);
                Assert.Equal(23.4, mac.GetUnitTemperatureActual());
                Assert.Equal(21.9, mac.GetSurfaceTemperatureActual());
                mac.TakeMeasurementColor();
                Assert.InRange(mac.GetUnitTemperatureLastMeasurement(), 23.0, 23.5);
                Assert.InRange(mac.GetSurfaceTemperatureLastMeasurement(), 21.5, 22.0);
                Assert.Equal(26, mac.GetLEDTemperatures().Length);
            }
        }

        [Fact]
        public void ColourMeasurementGivesSpectraLabAndTexture()
        {
            using (var mac = new BYKmacIDriver())
            {
                Instruments.Connect(mac);
                Assert.True(mac.TakeMeasurementColorAndTexture());
                var spectra = mac.GetMeasurementSpectro();
                var uncorrected = mac.GetMeasurementUncorrectedSpectro();
                Assert.Equal(6, spectra.Count);
                Assert.All(spectra.Values, curve => Assert.Equal(31, curve.Length));
                Assert.All(spectra[GeometryCode.Geo45], r => Assert.InRange(r, 0.0, 1.0));
                Assert.NotEqual(spectra[GeometryCode.Geo45], uncorrected[GeometryCode.Geo45]);
                // the near-specular angle sees more light than the flat one
                Assert.True(spectra[GeometryCode.GeoMin15].Sum() > spectra[GeometryCode.Geo110].Sum());

                var lab = mac.GetLastMeasurementLabValues();
                Assert.Equal(3, lab.Lab45.Length);
                Assert.True(lab.Lab15m[0] > lab.Lab110[0]);

                var texture = mac.GetOEMTextureValues();
                Assert.True(texture.Coarseness > 0 && texture.Glints45 > 0 && texture.Graininess > 0 && texture.IntEmission > 0);
            }

            using (var am6i = new AM6iDriver())
            {
                Instruments.Connect(am6i);
                Assert.True(am6i.TakeMeasurementColor());
                Assert.Equal(31, am6i.GetMeasurementSpectro()[GeometryCode.Geo75].Length);
                Assert.True(am6i.GetFENBELIXTextureValues().DiffuseCoarseness > 0);
            }
        }

        [Fact]
        public void CalibrationInfo()
        {
            using (var mac = new BYKmacIDriver())
            {
                Instruments.Connect(mac);
                var info = mac.GetCalibrationInfo();
                Assert.True(info.WhiteCalibrated && info.BlackCalibrated && info.CameraCalibrated);
                Assert.Equal(28, info.CyanCheckInterval);
                Assert.InRange(info.LastWhiteCalibrationDate, DateTime.UtcNow.AddDays(-3), DateTime.UtcNow);
                Assert.True(info.LastCyanCheckUnitTemperature > 0);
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
                Assert.Equal(OperationMode.OEM, BYKShared.GetOperationMode(oem));
                Assert.Equal(OperationMode.AM6i, BYKShared.GetOperationMode(janus));
                try
                {
                    Assert.True(BYKShared.SetOperationMode(janus, OperationMode.OEM));
                    Assert.Equal(OperationMode.OEM, BYKShared.GetOperationMode(janus));
                }
                finally
                {
                    BYKShared.SetOperationMode(janus, OperationMode.AM6i);
                }
                Assert.Equal(OperationMode.AM6i, BYKShared.GetOperationMode(janus));

                // catalogue number 7030 is not a Janus device: the mode is not touched
                var ex = Assert.Throws<BYKCommandExecutionException>(() => BYKShared.SetOperationMode(oem, OperationMode.AM6i));
                Assert.IsType<BYKmacInstrumentException>(ex.InnerException);
                Assert.Equal(OperationMode.OEM, BYKShared.GetOperationMode(oem));
            }
        }

        [Fact]
        public void WorklistSendCountRecordsAndDelete()
        {
            using (var mac = new BYKmacIDriver())
            {
                Instruments.Connect(mac);
                Assert.True(mac.DeleteAllWorkListRecords());
                Assert.True(mac.SendWorklist("Body", new[] { "Door", "Hood" }));
                mac.TakeMeasurementColor();
                var door = mac.GetMeasurementSpectro()[GeometryCode.Geo45];
                mac.TakeMeasurementColor();

                Assert.Equal(2, mac.GetWorkListRecordsCount());
                var list = mac.GetWorkList("Body");
                Assert.Equal(new[] { "Door", "Hood" }, list.Select(r => r.Name));
                var stored = list[0].Reflections[GeometryCode.Geo45];
                Assert.All(Enumerable.Range(0, 31), i => Assert.Equal(door[i], stored[i], 9));

                var first = mac.GetWorkListRecord(0);
                Assert.True(mac.DeleteWorkListRecordByIdentifier(first.Identifier));
                Assert.Equal(1, mac.GetWorkListRecordsCount());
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
                var ex = Assert.Throws<BYKCommandExecutionException>(() => mac.DeleteWorkListRecordByIdentifier(9999));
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
                NativeWrapper.Instance.Open(connection, ref handle);
                try
                {
                    Assert.Throws<BYKConnectionException>(() => mac.GetCatalogNumber());
                    var second = 0;
                    var ex = Assert.Throws<BYKmacInstrumentException>(() => NativeWrapper.Instance.Open(connection, ref second));
                    Assert.Contains(ProtocolError.CannotOpenUSB.ToString(), ex.Message);
                }
                finally
                {
                    NativeWrapper.Instance.Close(handle);
                }
                Assert.Equal(7030, mac.GetCatalogNumber());
            }
        }
    }
}
