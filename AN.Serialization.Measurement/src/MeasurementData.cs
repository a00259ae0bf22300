using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AN.Serialization.Measurement
{
    /// <summary>
    /// The flat transfer record of a measurement: what MeasurementBase.GetMeasurementData writes,
    /// what SetMeasurementData reads and what MeasurementDataSerializer stores as JSON.
    /// </summary>
    public class MeasurementData
    {
        public Guid UniqueId { get; set; }

        public string Version { get; set; }

        /// <summary>The short class name of the measurement the record was taken from.</summary>
        public string Type { get; set; }

        public string Name { get; set; }

        public DateTime Date { get; set; }

        public string Source { get; set; }

        public string OriginOfSource { get; set; }

        public Dictionary<string, object> InstrumentData { get; set; }

        public List<ReflectionData> ReflectionData { get; set; }

        /// <summary>Gloss values keyed by angle, e.g. "60".</summary>
        public Dictionary<string, dynamic> GlossData { get; set; }

        public Dictionary<string, dynamic> RadarData { get; set; }

        public Dictionary<string, object> ColorData { get; set; }

        public Dictionary<string, object> TextureData { get; set; }

        public Dictionary<string, object> Tags { get; set; }

        /// <summary>JSON members that no property above maps.</summary>
        [JsonExtensionData]
        public Dictionary<string, JToken> ExtensionData { get; set; }
    }

    /// <summary>
    /// One reflection curve of a <see cref="MeasurementData"/>: the angle, the values and the
    /// wavelength range as [start, count, step].
    /// </summary>
    public class ReflectionData
    {
        public ReflectionData()
        {
        }

        public ReflectionData(int angle, List<double> curve, int start, int count, int step, object tag)
        {
            Angle = angle;
            Curve = curve;
            Range = new List<int> { start, count, step };
            Tag = tag;
        }

        public int Angle { get; set; }

        public List<double> Curve { get; set; }

        public List<int> Range { get; set; }

        public object Tag { get; set; }
    }
}
