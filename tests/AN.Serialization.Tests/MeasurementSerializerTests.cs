/*
 * Round-trip tests for MeasurementSerializer. Each test builds a measurement object or a raw JSON
 * string, runs it through Serialize, Deserialize or both, and then checks the concrete type and
 * values that come back. The cases are a full AmxMeasurement round trip, null results for records
 * with no usable type, picking the type from an instrument code, a version 1.0 record that is
 * rewritten, and replacing a read-back reflection for three measurement types. The tests share no
 * state, so they can run in any order.
 */
using System.Collections.Generic;
using System.Linq;
using AN.Serialization.Instruments;
using AN.Serialization.Instruments.BYK;
using AN.Serialization.Instruments.Enums;
using AN.Serialization.Instruments.Variable;
using Xunit;

namespace AN.Serialization.Tests
{
    public class MeasurementSerializerTests
    {
        [Fact]
        public void AmxMeasurementComesBackAsAmxMeasurementWithItsValues()
        {
            // Gives 31 values from 20.0 to 50.0. The second reflection doubles each value, so the
            // two curves differ and a swapped index would show.
            var curve = Enumerable.Range(0, 31).Select(i => 20.0 + i).ToList();
            var measurement = new AmxMeasurement { Name = "Panel 7", Source = "AMX", CatalogNumber = 4711 };
            measurement.Predicted(true);
            measurement.AddColorValue("L", 52.5);
            measurement.AddColorValue("a", -1.25);
            measurement.AddGlossValue(60, 88.4);
            measurement.FenbelixTexture = new FenbelixTextureInfo { Coarseness = 2.5, Glints45 = 1.5 };
            measurement.Reflections = new List<ReflectionInfo>
            {
                new ReflectionInfo(45, curve, new List<int> { 400, 31, 10 }),
                new ReflectionInfo(-15, curve.Select(v => v * 2).ToList(), new List<int> { 400, 31, 10 }),
            };
            measurement.AddTagValue("Operator", "Ann");

            // Deserialize returns only a base type, so the next line checks that the concrete
            // AmxMeasurement type survived the trip.
            var restored = MeasurementSerializer.Deserialize(MeasurementSerializer.Serialize(measurement));

            var amx = Assert.IsType<AmxMeasurement>(restored);
            // UniqueId and Date are never set in this test, so these checks show that the values
            // the object starts with are written and read back unchanged.
            Assert.Equal(measurement.UniqueId, amx.UniqueId);
            Assert.Equal(measurement.Date, amx.Date);
            Assert.Equal("Panel 7", amx.Name);
            Assert.Equal("AMX", amx.Source);
            Assert.True(amx.Predicted());
            // Instrument is never assigned here, so the AMX type is taken from the restored
            // AmxMeasurement itself.
            Assert.Equal(InstrumentType.AMX, amx.Instrument.Type);
            Assert.Equal(4711, amx.CatalogNumber);
            Assert.Equal(52.5, (double)amx.GetColorValue("L"));
            Assert.Equal(-1.25, (double)amx.GetColorValue("a"));
            Assert.Equal(88.4, amx.GetGlossValue(60));
            Assert.Equal(2.5, amx.FenbelixTexture.Coarseness);
            Assert.Equal(1.5, amx.FenbelixTexture.Glints45);
            Assert.Equal("Ann", amx.GetTagValue("Operator"));
            Assert.Equal(2, amx.Reflections.Count);
            Assert.Equal(curve, amx.Reflections[0].ReflectionValues);
            Assert.Equal(-15, amx.Reflections[1].ResultingAngle);
            Assert.Equal(new[] { 400, 31, 10 }, new[] { amx.Reflections[1].RangeStart, amx.Reflections[1].RangeCount, amx.Reflections[1].RangeStep });
        }

        [Fact]
        public void RecordWithoutTypeMarkerGivesNull()
        {
            // There is no Type field and no Instrument code here, and Deserialize returns null
            // instead of throwing.
            Assert.Null(MeasurementSerializer.Deserialize("{\"Name\":\"Panel 7\",\"Source\":\"AMX\"}"));
        }

        [Fact]
        public void UnknownTypeNameGivesNull()
        {
            Assert.Null(MeasurementSerializer.Deserialize("{\"Type\":\"NoSuchMeasurement\",\"Name\":\"Panel 7\"}"));
        }

        [Fact]
        public void OlderRecordIsReadByItsInstrumentCode()
        {
            // Only Instrument.Type is present, holding the enum's integer value, and Deserialize
            // still selects AmxMeasurement from that alone.
            var json = "{\"Name\":\"Panel 7\",\"Instrument\":{\"Type\":" + (int)InstrumentType.AMX + "}}";

            var restored = MeasurementSerializer.Deserialize(json);

            Assert.IsType<AmxMeasurement>(restored);
            Assert.Equal("Panel 7", restored.Name);
        }
    
        [Fact]
        public void Version1ProfilerRecordKeepsItsMeasureMethodThroughTheUpgrade()
        {
            // At version 1.0 the values sit in a flat InstrumentData object, and the contrast key
            // carries no method name. After the rewrite it must end in the same Indicatrix that
            // MeasureMethod holds.
            var json = "{\"Type\":\"Spectro2ProfilerMeasurement\",\"Version\":\"1.0\",\"InstrumentData\":"
                + "{\"MeasureMethod\":\"Indicatrix\",\"Appearance.ReflectivityContrast\":0.5}}";

            var record = (Spectro2ProfilerMeasurement)MeasurementSerializer.Deserialize(json);
            Assert.Equal(MeasureMethod.Indicatrix, record.MeasureMethod);

            // Writing the read record out and reading it back shows that MeasureMethod survives
            // the upgrade and that the single appearance entry keeps its 0.5.
            var upgraded = (Spectro2ProfilerMeasurement)MeasurementSerializer.Deserialize(MeasurementSerializer.Serialize(record));
            Assert.Equal(MeasureMethod.Indicatrix, upgraded.MeasureMethod);
            var contrast = Assert.Single(upgraded.AppearanceInfo);
            Assert.Equal(AppearanceKey.ReflectivityContrastIndicatrix, contrast.Key);
            Assert.Equal(0.5, contrast.Value);
        }

        [Theory]
        [InlineData("SelveRa500Measurement")]
        [InlineData("Ci7800Measurement")]
        [InlineData("Spectro2GuideD8Measurement")]
        public void ReflectionReadBackWithANumericTagIsReplacedForItsMode(string type)
        {
            // The stored reflection has angle 8 and a numeric Tag of 1. Adding a new 8-degree
            // reflection for Included must replace it and leave one reflection, not two.
            var json = "{\"Type\":\"" + type + "\",\"ReflectionData\":[{\"Angle\":8,\"Curve\":[1,2],\"Range\":[400,2,10],\"Tag\":1}]}";
            // dynamic binds AddOrUpdateReflection and GetReflection at run time on whichever of
            // the three types was read, so one test body serves all of them.
            dynamic record = MeasurementSerializer.Deserialize(json);

            record.AddOrUpdateReflection(new ReflectionInfo(8, new List<double> { 9, 9 }, new List<int> { 400, 2, 10 }), SpecularComponentSetting.Included);

            Assert.Equal(1, record.Reflections.Count);
            // The value 9.0 comes from the new curve, not the stored value 1, which shows that the
            // new entry took the old one's place.
            Assert.Equal(9.0, record.GetReflection(SpecularComponentSetting.Included).ReflectionValues[0]);
        }
    }
}
