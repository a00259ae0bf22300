/*
 * Holds one measurement, meaning its identity, date, source, instrument info and keyed lists of
 * reflection, gloss, radar, color, texture and tag entries, and moves it between JSON and the flat
 * MeasurementData form. The Deserialize overloads first read JSON as MeasurementData and convert
 * it, and fall back to other readers only when that yields nothing. GetMeasurementData and
 * SetMeasurementData are the two halves of that mapping, and Convert<T> runs SetMeasurementData on
 * a fresh instance. The remaining methods look up, insert or remove list entries by key or angle,
 * so callers need not touch the lists.
 */
using AN.Serialization.Measurement;
using AN.Serialization.Measurement.Extensions;
using AN.Serialization.Instruments.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System;
using System.ComponentModel;

namespace AN.Serialization.Instruments
{
    public class MeasurementBase
    {
        #region Constructor

        /// <summary>
        /// Passes version "1.0", InstrumentType.Any and an empty type name, so the protected
        /// constructor falls back to the DisplayName of InstrumentType.Any for the instrument's
        /// TypeName.
        /// </summary>
        [Obsolete("Instantiate proper derived class!"), Description("Constructor needed for serialization and deserialization. Do not instantiante directly, instantiante the proper derived class instead!")]
        public MeasurementBase() : this("1.0", InstrumentType.Any, string.Empty)
        {
        }

        /// <summary>
        /// Starts as the UTC time of construction; SetMeasurementData overwrites it with the stored
        /// date.
        /// </summary>
        public DateTime Date { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Every construction creates a new Instrument and a new Guid. A null or empty
        /// instrumentTypeName falls back to instrumentType.DisplayName(), so TypeName is never
        /// taken from an empty string here.
        /// </summary>
        protected MeasurementBase(string version, InstrumentType instrumentType, string? instrumentTypeName = default)
        {
            Version = version;
            Instrument = new()
            {
                Type = instrumentType,
                TypeName = string.IsNullOrEmpty(instrumentTypeName) ? instrumentType.DisplayName() : instrumentTypeName,
            };
            UniqueId = Guid.NewGuid();
            // Records the runtime type's name, so a derived class stores its own name rather than
            // MeasurementBase. GetMeasurementData writes it as Type, and the JSON fallback in
            // Deserialize<T> rejects input that lacks this field.
            UnderlyingSystemType = GetType().UnderlyingSystemType.Name;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Fresh per instance from the constructor, but replaced by the stored id in
        /// SetMeasurementData, so a round trip keeps the original id.
        /// </summary>
        public Guid UniqueId { get; protected set; }

        public string? Version { get; protected set; }

        public string? Name { get; set; }

        /// <summary>Name of <see cref="Object.GetType().UnderlyingSystemType"/>!</summary>
        [JsonProperty]
        [Description("The name of the derived class. ")]
        public string? UnderlyingSystemType { get; private set; }

        /// <summary>Origin of measurement data itself</summary>
        public OriginOfSource OriginOfSource { get; set; }

        public string? Source { get; set; }

        /// <summary>
        /// Created by the constructor, yet GetMeasurementData and the lookup methods still check
        /// for null before using it.
        /// </summary>
        public InstrumentInfo? Instrument { get; protected set; }

        /// <summary>
        /// Reflections and Gloss are only exported when non-empty, so an empty list comes back as
        /// null after a round trip through MeasurementData.
        /// </summary>
        public List<ReflectionInfo>? Reflections { get; set; }

        public List<GlossInfo>? Gloss { get; set; }

        /// <summary>
        /// Color, Radar and Textures are private but marked JsonProperty so Newtonsoft.Json still
        /// writes and reads them; code outside the class reaches them only through the Add, Get and
        /// Delete methods below.
        /// </summary>
        [JsonProperty]
        private List<ColorInfo>? Color { get; set; }

        [JsonProperty]
        private List<RadarInfo>? Radar { get; set; }

        [JsonProperty]
        private List<TextureInfo>? Textures { get; set; }

        /// <summary>
        /// Arbitrary data or additional information not specified in this class structure.
        /// Additional but 'first-class' information should be implemented in the derived class.
        /// </summary>
        public List<TagInfo>? Tags { get; set; }

        #endregion

        #region Public Static Deserialize Methods

        [Obsolete("This method uses BinaryFormatter, see https://learn.microsoft.com/en-us/dotnet/standard/serialization/binaryformatter-security-guide.", error: true)]
        public static T Deserialize<T>(byte[] compressedSerializedMeasurementData) where T : MeasurementBase, new()
            => throw new NotSupportedException("This method uses BinaryFormatter, see https://learn.microsoft.com/en-us/dotnet/standard/serialization/binaryformatter-security-guide.");

        /// <summary>
        /// deserializes the serialized data to a measurement.
        /// </summary>
        /// <param name="serializedMeasurementData">The serialized data as JSON <cref>string</cref>.</param>
        /// <returns>An instance of the desired <see cref="MeasurementBase"/> derived class T. Returns default on error.</returns>
        public static T? Deserialize<T>(string serializedMeasurementData) where T : MeasurementBase, new()
        {
            // Any exception in either path is caught below, traced, and turned into a null result.
            try
            {
                // When the MeasurementData route succeeds, the result is returned only if its
                // runtime type is exactly T. A subclass of T, or any other type, gives null, not a
                // cast.
                var measurement = JsonSerializerHelper.Deserialize<MeasurementData>(serializedMeasurementData)?.Convert();
                if (measurement is not null)
                    return measurement.GetType() == typeof(T) ? (T)measurement : null;

                // Fallback for JSON that is not in MeasurementData form. The UnderlyingSystemType
                // key is accepted in either casing, and its absence raises an ArgumentException
                // that the catch turns into null.
                dynamic? content = JsonSerializerHelper.DeserializeContent(serializedMeasurementData);
                if ((content["UnderlyingSystemType"] ?? content["underlyingSystemType"]) == null)
                    throw new ArgumentException("argument invalid: " + serializedMeasurementData, nameof(serializedMeasurementData));
                return JsonConvert.DeserializeObject<T>(serializedMeasurementData);
            }
            catch (Exception ex)
            {
                // GetBaseException reports the innermost exception, so the trace shows the root
                // cause rather than a wrapper.
                Trace.WriteLine(string.Format("[AN.Serialization] MeasurementBase.Deserialize<T>(string) failed (Type: {0}): {1}", ex.GetBaseException().GetType(), ex.GetBaseException().Message));
                return default;
            }
        }

        [Obsolete("This method uses BinaryFormatter, see https://learn.microsoft.com/en-us/dotnet/standard/serialization/binaryformatter-security-guide.", error: true)]
        public static MeasurementBase? Deserialize(byte[] compressedSerializedMeasurementData) => throw new NotSupportedException("This method uses BinaryFormatter, see https://learn.microsoft.com/en-us/dotnet/standard/serialization/binaryformatter-security-guide.");

        /// <summary>
        /// deserializes the serialized data to a measurement.
        /// </summary>
        /// <param name="serializedMeasurementData">The serialized data as JSON <cref>string</cref>.</param>
        /// <returns>An instance of a <see cref="MeasurementBase"/> derived class. Returns null on error.</returns>
        public static MeasurementBase? Deserialize(string serializedMeasurementData)
        {
            // Unlike Deserialize<T>, no type check is made; whichever reader succeeds decides the
            // returned runtime type.
            try
            {
                var measurement = JsonSerializerHelper.Deserialize<MeasurementData>(serializedMeasurementData)?.Convert();
                if (measurement is null)
                    measurement = MeasurementSerializer.Deserialize(serializedMeasurementData);
                return measurement;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("[AN.Serialization] MeasurementBase.Deserialize(string) failed (Type: {0}): {1}", ex.GetBaseException().GetType(), ex.GetBaseException().Message));
                return default;
            }
        }

        #endregion

        #region Methods to Convert Between Measurement and MeasurementData

        /// <summary>
        /// new T() runs the constructors first, so a fresh Guid, Date and Instrument exist before
        /// SetMeasurementData overwrites id and date and adds the stored instrument entries.
        /// Exceptions from either step return null after a trace line.
        /// </summary>
        public static T? Convert<T>(MeasurementData measurementData) where T : MeasurementBase, new()
        {
            try
            {
                var result = new T();
                result.SetMeasurementData(measurementData);
                return result;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[AN.Serialization] MeasurementBase.Convert<T>(MeasurementData) failed: " + ex.GetBaseException().Message);
                return default;
            }
        }

        /// <summary>
        /// Scalar fields are copied directly, OriginOfSource is written as its enum name through
        /// string interpolation, and each collection becomes a keyed structure only when it has
        /// entries. A derived class overriding this can call the base and then add its own data.
        /// </summary>
        public virtual MeasurementData GetMeasurementData()
        {
            var measurement = new MeasurementData
            {
                UniqueId = UniqueId,
                Version = Version,
                Type = UnderlyingSystemType,
                Name = Name,

                Date = Date,
                Source = Source,
                OriginOfSource = $"{OriginOfSource}",
            };
            if (Instrument is not null)
            {
                measurement.InstrumentData = new Dictionary<string, object?>();
                // Keys(true) is read into a list, and each key's value is fetched with
                // Instrument.Get and handed to AddUpdateOrDelete.
                Instrument.Keys(true).ToList().ForEach(key => MeasurementDataExtension.AddUpdateOrDelete(measurement.InstrumentData, key, Instrument.Get(key)));
            }

            if (Reflections is not null && Reflections.Any())
            {
                measurement.ReflectionData = new();
                // Reflection entries are rebuilt from angle, values, range start, count, step and
                // tag, while SetMeasurementData reads Angle, Curve, Range and Tag back, so both
                // sides must change together.
                Reflections.ForEach(reflection => measurement.ReflectionData.Add(
                    new(reflection.ResultingAngle, reflection.ReflectionValues, reflection.RangeStart, reflection.RangeCount, reflection.RangeStep, reflection.Tag)));
            }

            if (Gloss is not null && Gloss.Count > 0)
            {
                measurement.GlossData = new();
                // Gloss angles become string keys; an entry at angle 60 is stored under "60".
                Gloss.ForEach(gloss => measurement.GlossData.AddUpdateOrDelete($"{gloss.Angle}", gloss.Value));
            }

            if (Radar is not null && Radar.Any())
            {
                measurement.RadarData = new();
                Radar.ForEach(radar => measurement.RadarData.AddUpdateOrDelete($"{radar.Description}", radar.Value));
            }

            if (Color is not null && Color.Any())
            {
                measurement.ColorData = new Dictionary<string, object>();
                Color.ForEach(color => MeasurementDataExtension.AddUpdateOrDelete(measurement.ColorData, color.Key!, color.Value));
            }

            if (Textures is not null && Textures.Any())
            {
                measurement.TextureData = new();
                Textures.ForEach(texture => MeasurementDataExtension.AddUpdateOrDelete(measurement.TextureData, texture.Key!, texture.Value));
            }

            if (Tags is not null && Tags.Count > 0)
            {
                measurement.Tags = new();
                Tags.ForEach(item => MeasurementDataExtension.AddUpdateOrDelete(measurement.Tags, item.Key!, item.Value));
            }

            return measurement;
        }

        /// <summary>
        /// Identity, date and source are overwritten, but UnderlyingSystemType is not, so it keeps
        /// naming the runtime type of this instance. Each collection is replaced only when the
        /// incoming data has entries; empty or null input leaves the current list as it was.
        /// </summary>
        protected virtual void SetMeasurementData(MeasurementData measurementData)
        {
            UniqueId = measurementData.UniqueId;
            Version = measurementData.Version;
            Name = measurementData.Name;

            Date = measurementData.Date;
            Source = measurementData.Source;
            // Parsed case-insensitively; a missing or unknown value (null formats as an empty
            // string) fails to parse and leaves OriginOfSource unchanged.
            if (Enum.TryParse($"{measurementData.OriginOfSource}", true, out OriginOfSource originOfSource))
                OriginOfSource = originOfSource;

            // Reuses the Instrument set by the constructor, so stored instrument entries are added
            // on top of its Type and TypeName.
            Instrument ??= new();
            measurementData.InstrumentData?.ToList().ForEach(item => Instrument.Add(item.Key, item.Value));

            if (measurementData.ReflectionData != null && measurementData.ReflectionData.Any())
            {
                Reflections = new();
                measurementData.ReflectionData.ForEach(reflection => Reflections.Add(
                    new(reflection.Angle, reflection.Curve, reflection.Range, reflection.Tag)));
            }

            if (measurementData.GlossData is not null && measurementData.GlossData.Count > 0)
            {
                Gloss = new();
                measurementData.GlossData.ToList().ForEach(item => Gloss.Add(new(item.Key, item.Value)));
            }

            if (measurementData.RadarData is not null && measurementData.RadarData.Count > 0)
            {
                Radar = new();
                measurementData.RadarData.ToList().ForEach(item => Radar.Add(new(item.Key, item.Value)));
            }

            if (measurementData.ColorData is not null && measurementData.ColorData.Any())
            {
                Color = new();
                measurementData.ColorData.ToList().ForEach(item => Color.Add(new(item.Key, item.Value)));
            }

            if (measurementData.TextureData is not null && measurementData.TextureData.Any())
            {
                Textures = new();
                measurementData.TextureData.ToList().ForEach(item => Textures.Add(new(item.Key, item.Value)));
            }

            if (measurementData.Tags is not null && measurementData.Tags.Count > 0)
            {
                Tags = new();
                measurementData.Tags.ToList().ForEach(item => Tags.Add(new(item.Key, item.Value)));
            }

            // ExtensionData entries are appended after the regular tags, creating the list if
            // needed, without checking for keys that are already present. A key found in both
            // places is therefore stored twice, and the tag lookups return the earlier, regular
            // tag.
            if (measurementData.ExtensionData is not null && measurementData.ExtensionData.Any())
            {
                Tags ??= new();
                foreach (var item in measurementData.ExtensionData)
                    Tags.Add(new(item.Key, item.Value));
            }
        }

        #endregion

        #region Public Methods to Update Some of the Measurement's Data

        /// <summary>
        /// A null value removes the key instead of storing null. Keys match ordinally and ignoring
        /// case, so AddColorValue("L", 50) followed by AddColorValue("l", 52) updates the one entry
        /// to 52 instead of adding a second.
        /// </summary>
        public void AddColorValue(string key, dynamic? value)
        {
            if (value == null)
            {
                DeleteColorValue(key);
                return;
            }

            Color ??= new();
            var color = Color.FirstOrDefault(s => s.Key is not null && s.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
            if (color is not null)
                color.Value = value;
            else
                Color.Add(new(key, value));
        }
        /// <summary>
        /// Returns null both when the key is absent and when no color list exists.
        /// </summary>
        public object? GetColorValue(string key)
        {
            if (Color is not null && Color.Any())
            {
                var color = Color.FirstOrDefault(s => s.Key is not null && s.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
                if (color is not null)
                    return color.Value;
            }
            return null;
        }
        /// <summary>
        /// Removes only the first case-insensitive match and returns its value, or null when
        /// nothing matched.
        /// </summary>
        public object? DeleteColorValue(string key)
        {
            if (Color is not null && Color.Any())
            {
                var color = Color.FirstOrDefault(s => s.Key is not null && s.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
                if (color is not null)
                {
                    Color.Remove(color);
                    return color.Value;
                }
            }
            return null;
        }

        public void AddTextureValue(string key, dynamic? value)
        {
            if (value == null)
            {
                DeleteTextureValue(key);
                return;
            }

            Textures ??= new();
            var texture = Textures.FirstOrDefault(s => s.Key is not null && s.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
            if (texture is not null)
                texture.Value = value;
            else
                Textures.Add(new(key, value));
        }
        /// <summary>
        /// The value is formatted as a string and passed to Conversion.TryConvert&lt;double&gt;;
        /// when that succeeds the double is returned, otherwise the stored value is returned
        /// unchanged.
        /// </summary>
        public dynamic? GetTextureValue(string key)
        {
            if (Textures is not null && Textures.Any())
            {
                var texture = Textures.FirstOrDefault(s => s.Key is not null && s.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
                if (texture is not null)
                    return Conversion.TryConvert<double>($"{texture.Value}", out var result) ? result : texture.Value;
            }
            return null;
        }
        public object? DeleteTextureValue(string key)
        {
            if (Textures is not null && Textures.Any())
            {
                var texture = Textures.FirstOrDefault(s => s.Key is not null && s.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
                if (texture is not null)
                {
                    Textures.Remove(texture);
                    // Returns the removed value, converted the same way as GetTextureValue.
                    return Conversion.TryConvert<double>($"{texture.Value}", out var result) ? result : texture.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Same rules as AddColorValue: null deletes, keys match ignoring case, the first match is
        /// updated and otherwise a new tag is appended.
        /// </summary>
        public void AddTagValue(string key, dynamic? value)
        {
            if (value == null)
            {
                DeleteTagValue(key);
                return;
            }

            Tags ??= new();
            var tag = Tags.FirstOrDefault(s => s.Key is not null && s.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
            if (tag is not null)
                tag.Value = value;
            else
                Tags.Add(new(key, value));
        }
        public object? GetTagValue(string key)
        {
            if (Tags is not null && Tags.Any())
            {
                var tag = Tags.FirstOrDefault(s => s.Key is not null && s.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
                if (tag is not null)
                    return tag.Value;
            }
            return null;
        }
        /// <summary>
        /// Ignores the success flag, so a caller only sees default(T) when the key is missing or
        /// conversion fails.
        /// </summary>
        public void GetTagValue<T>(string key, out T? result) => this.TryGetTagValue(key, out result);
        public bool TryGetTagValue<T>(string key, out T? result)
        {
            if (Tags is null || !Tags.Any())
            {
                result = default;
                return false;
            }
            var tag = Tags.FirstOrDefault(s => s.Key is not null && s.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
            if (tag is null)
            {
                result = default;
                return false;
            }
            // Success needs both a successful conversion and a non-null result; a tag whose value
            // converts to null reports false.
            bool converted = Conversion.TryConvert(tag.Value, out result);
            return result is not null & converted;
        }
        public object? DeleteTagValue(string key)
        {
            if (Tags is not null && Tags.Any())
            {
                var tag = Tags.FirstOrDefault(s => s.Key is not null && s.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
                if (tag is not null)
                {
                    Tags.Remove(tag);
                    return tag.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Always appends, even when the angle already exists; after adding angle 60 twice,
        /// GetGlossValue(60) and DeleteGlossValue(60) act on the first one added.
        /// </summary>
        public void AddGlossValue(int angle, double gloss)
        {
            Gloss ??= new();
            Gloss.Add(new(angle, gloss));
        }
        /// <summary>
        /// Null when there is no list or no entry at that angle.
        /// </summary>
        public double? GetGlossValue(int angle) => Gloss?.FirstOrDefault(g => g.Angle == angle)?.Value;
        public double? DeleteGlossValue(int angle)
        {
            if (Gloss is not null && Gloss.Any())
            {
                var gloss = Gloss.FirstOrDefault(g => g.Angle == angle);
                if (gloss is not null)
                {
                    Gloss.Remove(gloss);
                    return gloss.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Like gloss, always appends, and lookups by description ignore case and return the first
        /// match.
        /// </summary>
        public void AddRadarValue(string description, double radar)
        {
            Radar ??= new();
            Radar.Add(new(description, radar));
        }
        public double? GetRadarValue(string description) => Radar?.FirstOrDefault(r => r.Description.Equals(description, StringComparison.OrdinalIgnoreCase))?.Value;
        public double? DeleteRadarValue(string description)
        {
            if (Radar is not null && Radar.Any())
            {
                var radar = Radar.FirstOrDefault(r => r.Description.Equals(description, StringComparison.OrdinalIgnoreCase));
                if (radar is not null)
                {
                    Radar.Remove(radar);
                    return radar.Value;
                }
            }
            return null;
        }

        #endregion

        #region Public Method to Retrieve Any Value

        /// <summary>
        /// Tags are searched before the instrument, so a tag shadows an instrument value with the
        /// same key. A tag whose value is null counts as absent and the instrument is consulted
        /// instead.
        /// </summary>
        public dynamic? GetTagOrInstrumentValue(string key)
        {
            dynamic? value = GetTagValue(key);
            if (value != null)
                return value;

            if (Instrument is null)
                return null;

            return Instrument?.Get(key);
        }

        public T? GetTagOrInstrumentValue<T>(string key)
        {
            // The success flag is dropped; a missing or unconvertible value comes back as
            // default(T).
            this.TryGetTagOrInstrumentValue(key, out T? result);
            return result;
        }
        public bool TryGetTagOrInstrumentValue<T>(string key, out T? result)
        {
            // Uses the converting tag lookup, so a tag that exists but cannot be converted to T
            // also falls through to Instrument.TryGet.
            if (this.TryGetTagValue(key, out result))
                return true;

            if (Instrument is null)
                return false;

            return Instrument.TryGet(key, out result);
        }

        #endregion
    }
}
