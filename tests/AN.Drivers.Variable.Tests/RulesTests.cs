/*
 * Tests the decoding and validation helpers against records built by Payloads and one fixed
 * dev_info reply. Each decoding test parses that reply, builds an instrument status from it and
 * hands the status with a Base64 record to MeasurementConverter. It then checks values traced back
 * to the numbers Payloads wrote. The remaining tests cover worklist input rules, the chunk
 * checksum, the firmware range and Unix time conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Info;
using AN.Drivers.Variable.Interfaces;
using AN.Drivers.Variable.Validators;
using Xunit;

namespace AN.Drivers.Variable.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// The assertions rely on model_no 160 for CatalogNumber, lib version 7 for LibraryVersion
        /// and usr_cal_due 90, which comes back as 90 minutes in CalibrationDueIn.
        /// </summary>
        private const string DevInfo = "{\"cmd\":\"dev_info\",\"payload\":[{\"cmd\":\"ser\",\"serial\":\"AMX0001\"},{\"cmd\":\"fw_ver\",\"main\":\"06.12\",\"sub\":\"03\"},"
            + "{\"cmd\":\"batt\",\"volts\":3.9,\"percent\":87,\"state\":1},{\"cmd\":\"cal\",\"is_valid\":true,\"mfr_cal\":1600000000,\"usr_cal\":1700000000,"
            + "\"vrfy_cal\":1700000000,\"usr_cal_due\":90,\"usr_vrfy_due\":600},{\"cmd\":\"time\",\"current_time\":1700000100},{\"cmd\":\"model\",\"model_no\":160},{\"cmd\":\"lib\",\"version\":7}]}";

        private static IVariableInstrumentStatus Status()
        {
            var info = GetDeviceInfoCommandData.DeserializeFromJson(new[] { DevInfo });
            return AMXInstrumentStatus.CreateFromDeviceInfo(new SetupInformation { DeviceModel = "AMX", DeviceFullModelName = info.ModelName }, info);
        }

        [Fact]
        public void CompactPayloadDecodesIntoMeasurement()
        {
            var m = MeasurementConverter.SerializedMeasurementFromCompactPayload(Payloads.Compact(contactFault: 1), Status());

            Assert.Equal(new[] { -15, 15, 25, 45, 75, 110 }, m.Reflections.Select(r => r.ResultingAngle));
            // Every angle spans 31 points from 400 in steps of 10, up to 700, matching the 31
            // floats per angle that Payloads writes.
            Assert.All(m.Reflections, r => Assert.Equal((400, 31, 10), (r.RangeStart, r.RangeCount, r.RangeStep)));
            // Angle 3, point 7 decodes to 10 × 3 + 7 / 2 = 33.5.
            Assert.Equal(Payloads.Spectrum(3, 7), m.Reflections[3].ReflectionValues[7]);
            // The 18 floats are 1 + index / 4, so 1.75 is index 3, 2.25 to 2.75 are indexes 5 to
            // 7, 3.0 is index 8 and 5.25 is the last, index 17.
            Assert.Equal(1.75, m.FenbelixTexture.Glints45);
            Assert.Equal((2.25, 2.5, 2.75), (m.BodyTemperature.Value, m.BodyHumidity.Value, m.PanelTemperature.Value));
            Assert.Equal(3.0, m.Texture.Graininess);
            Assert.Equal(5.25, m.Texture.SparklingIntensity75);
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc), m.Date);
            Assert.Equal(2, m.Fluorescence);
            Assert.True(m.IsGlossCorrected);
            // Compact(contactFault: 1) puts 1 in the third trailer byte, so the panel contact
            // reads as not okay; the histogram test writes 0 there and expects okay.
            Assert.False(m.PanelContactOkay);
            Assert.False(m.MotionFault);
            Assert.Equal("AMX Pro, HW10", m.Model);
            Assert.Equal(160, m.CatalogNumber);
            Assert.Equal(7u, m.LibraryVersion);
            Assert.Equal(TimeSpan.FromMinutes(90), m.CalibrationDueIn);
        }

        [Fact]
        public void HistogramPayloadDecodesIntoMeasurementWithHistograms()
        {
            var m = MeasurementConverter.SerializedMeasurementFromHistogramPayload(Payloads.WithHistograms(), Status());

            // The three histogram blocks come before the spectrum; the last value, 10 × 5 + 30 / 2
            // = 65, lands right only if the decoder consumed all of them.
            Assert.Equal(Payloads.Spectrum(5, 30), m.Reflections[5].ReflectionValues[30]);
            Assert.Equal(2.25, m.BodyTemperature);
            Assert.True(m.PanelContactOkay);
            var histograms = (List<List<uint>>)m.GetTagValue("Histograms");
            Assert.Equal(3, histograms.Count);
            Assert.Equal(2000u + 254, histograms[2][254]);
        }

        [Fact]
        public void WorklistItemPayloadDecodes()
        {
            var measured = MeasurementConverter.WorklistItemFromCompactPayload(Payloads.WorklistItem(4, 2, "Door left", "VW", "LA7W", true), Status());
            var empty = MeasurementConverter.WorklistItemFromCompactPayload(Payloads.WorklistItem(5, 3, "Hood", null, null, false), Status());

            Assert.Equal((4, 2, "Door left", "VW", "LA7W", true), (measured.Id, measured.Order, measured.Name, measured.Label1, measured.Label2, measured.HasMeasurement));
            Assert.Equal("Door left", measured.Measurement.Name);
            Assert.Equal(Payloads.Spectrum(0, 0), measured.Measurement.Reflections[0].ReflectionValues[0]);
            // The null label was written as 30 zero bytes and comes back empty, and zero flag
            // bytes give no Measurement.
            Assert.Equal(("Hood", "", false), (empty.Name, empty.Label1, empty.HasMeasurement));
            Assert.Null(empty.Measurement);
        }

        /// <summary>
        /// Each case breaks one rule: a null or blank name, a 31-character name, a label with a
        /// non-ASCII letter, or a 33-character label; 30 characters pass in the next test.
        /// </summary>
        [Theory]
        [InlineData(null, null, null)]
        [InlineData(" ", null, null)]
        [InlineData("This name is longer than thirty", null, null)]
        [InlineData("Door", "Kotflügel", null)]
        [InlineData("Door", null, "a label that is over thirty chars")]
        public void WorklistItemInputBreakingTheRulesIsRefused(string name, string label1, string label2)
        {
            Assert.Throws<ArgumentException>(() => WorklistInputValidator.ValidateAndThrowCreateWorklistItem(name, label1, label2));
        }

        [Fact]
        public void WorklistInputWithinTheRulesIsAccepted()
        {
            WorklistInputValidator.ValidateAndThrowCreateWorklistItem(new string('x', 30), "VW", null);
            WorklistInputValidator.ValidateAndThrowUpdateWorklistItem(null, null, "LA7W");
            WorklistInputValidator.ValidateAndThrowSetWorklist(new string[0]);
            Assert.Throws<ArgumentNullException>(() => WorklistInputValidator.ValidateAndThrowSetWorklist(null));
            Assert.Throws<ArgumentException>(() => WorklistInputValidator.ValidateAndThrowSetWorklist(new[] { "Door", "" }));
            Assert.Throws<ArgumentException>(() => WorklistInputValidator.ValidateAndThrowUpdateWorklistItem("", null, null));
        }

        [Fact]
        public void ChecksumAcceptsAGoodChunkAndRefusesADamagedOne()
        {
            // CRC-16/CCITT check value.
            Assert.Equal(0x29B1, Utils.CalculateChecksum("123456789"));
            // Takes the first 344 Base64 characters of a compact record as the chunk.
            var chunk = Payloads.Compact().Substring(0, 344);
            var checksum = Utils.CalculateChecksum(chunk);
            // string.Copy yields a separate instance with the same text, so the checksum must
            // depend on content alone.
            Assert.Equal(checksum, Utils.CalculateChecksum(string.Copy(chunk)));
            // Replaces the character at index 100 with a different letter; a single changed
            // character must change the checksum.
            Assert.NotEqual(checksum, Utils.CalculateChecksum(chunk.Substring(0, 100) + (chunk[100] == 'A' ? 'B' : 'A') + chunk.Substring(101)));
        }

        /// <summary>
        /// Both ends are inclusive at 06.00 and 06.99, with 05.99 and 07.00 just outside and a
        /// non-numeric version refused.
        /// </summary>
        [Theory]
        [InlineData("06.00", true)]
        [InlineData("06.12", true)]
        [InlineData("06.99", true)]
        [InlineData("05.99", false)]
        [InlineData("07.00", false)]
        [InlineData("beta", false)]
        public void FirmwareSupportFollowsTheDriverRange(string firmware, bool supported)
        {
            Assert.Equal(supported, Utils.IsFirmwareSupported(DriverAMX.SupportedFirmwareMin, DriverAMX.SupportedFirmwareMax, firmware));
        }

        [Fact]
        public void UnixTimeConvertsBothWays()
        {
            Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc), Utils.UnixTimeStampToUtcDateTime(0));
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc), Utils.UnixTimeStampToUtcDateTime(1700000000));
            Assert.Equal(1700000000, Utils.DateTimeToUnixTimeStamp(new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc)));
            // A local DateTime of the same instant must give the same stamp, so the conversion has
            // to honour DateTimeKind.
            Assert.Equal(1700000000, Utils.DateTimeToUnixTimeStamp(new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc).ToLocalTime()));
            // The two clock reads may straddle a second boundary, hence the one-second tolerance.
            Assert.InRange(Utils.GetUnixTimeStampNow() - Utils.DateTimeToUnixTimeStamp(DateTime.Now), -1, 1);
        }
    }
}
