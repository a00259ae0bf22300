/*
 * Wraps a Spectro2 profiler measurement and exposes its settings, appearance values and data links
 * as typed properties over two storage layouts. When Version equals "1.0", most getters read from
 * the Instrument object; for any other version they read tags, and setters always write tags.
 * Appearance values live under keys that join GlobalConstants.AppearanceKeyTemplate with an
 * AppearanceKey name, and lookups fall back to alternate spellings of some names.
 * GetMeasurementData moves each recognised Instrument entry into a tag by reading it through the
 * old layout and writing it back through a setter. It then removes the entry and raises Version to
 * "1.1" before handing off to the base class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using AN.Serialization.Instruments.Enums;
using AN.Serialization.Measurement;
using Newtonsoft.Json.Linq;

namespace AN.Serialization.Instruments.BYK
{
    /// <summary>
    /// Class representing a full spectro2 profiler instrument.
    /// </summary>
    public class Spectro2ProfilerMeasurement : BykMeasurementBase
    {
        /// <summary>
        /// Version is compared against this by exact string equality. Only "1.0" selects the
        /// Instrument-based layout, so any other value, including an unknown one, is read from
        /// tags.
        /// </summary>
        private const string version1 = "1.0";
        /// <summary>
        /// Stamped by the constructor and by GetMeasurementData, so new or converted measurements
        /// are read from tags.
        /// </summary>
        private const string latestVersion = "1.1";

        // Strings for dictionary keys in Appearance.
        private const string appearanceReflectivityContrast = "ReflectivityContrast";
        /// <summary>
        /// These are alternate names for CellSizeMaximum and CellSizeMinimum. GetAppearanceValue
        /// and TryConvertStringToAppearanceKey both accept them alongside the enum names.
        /// </summary>
        private const string appearanceMaxCellSize = "MaxCellSize";
        private const string appearanceMinCellSize = "MinCellSize";
        // Wrong spelled key used in earlier versions of AN.Instruments
        private const string appearanceMisspelledReflectivityHills = "RelfectivityHills";
        private const string appearanceMisspelledReflectivityValleys = "RelfectivityValleys";

        /// <summary>
        /// The cache starts empty, so the getter returns an empty list rather than null when
        /// nothing is stored. The getter replaces the cache only when it finds a JArray; otherwise
        /// it returns the last value read or set.
        /// </summary>
        private ReadOnlyCollection<string> _reflectivityDataLink = new ReadOnlyCollection<string>(new string[]{});
        /// <summary>
        /// Follows the same caching rule as the reflectivity links, with its own key.
        /// </summary>
        private ReadOnlyCollection<string> _topoGraphyDataLink = new ReadOnlyCollection<string>(new string[] { });

        /// <summary>
        /// Constructs an empty instrument base.
        /// </summary>
        public Spectro2ProfilerMeasurement() : base(latestVersion, InstrumentType.Spectro2Profiler)
        {
        }

        /// <summary>
        /// Gets/sets the measure method setting.
        /// </summary>
        public MeasureMethod MeasureMethod
        {
            get
            {
                // Version 1.0 keeps this value in the Instrument object; once the upgrade has
                // moved it to a tag, the tag is read.
                if (Version == version1 && Instrument.TryGet(GlobalConstants.MeasureMethod, out MeasureMethod stored))
                {
                    return stored;
                }
                MeasureMethod result;
                // Falls back to Fine when no tag parses. A measurement with no stored method
                // therefore reports Fine, and GetReflectivityContrast then maps the generic
                // contrast key to ReflectivityContrastFine.
                return TryGetTagValue(GlobalConstants.MeasureMethod, out result) ? result : MeasureMethod.Fine;
            }
            set
            {
                // For a defined member this stores the enum name, e.g. "Indicatrix", rather than
                // its number. It is always written as a tag, even when Version is "1.0".
                AddTagValue(GlobalConstants.MeasureMethod, string.Format("{0}", value));
            }
        }

        /// <summary>
        /// Gets/sets the surface texture setting.
        /// </summary>
        public SurfaceTexture SurfaceTexture
        {
            get
            {
                SurfaceTexture result;
                // Unlike the other settings, this is read only from tags in every version,
                // defaulting to Unknown.
                return TryGetTagValue(GlobalConstants.SurfaceTexture, out result) ? result : SurfaceTexture.Unknown;
            }
            set
            {
                AddTagValue(GlobalConstants.SurfaceTexture, string.Format("{0}", value));
            }
        }

        /// <summary>
        /// Gets/sets the list of appearance values.
        /// </summary>
        public ReadOnlyCollection<AppearanceInfo> AppearanceInfo
        {
            // The 1.0 reader scans Instrument keys and the 1.1 reader scans Tags. Each call builds
            // a fresh list, so values must be stored through the setter or AddAppearanceValue.
            get => Version == version1 ? GetAppearanceInfosVersion1() : GetAppearanceInfosVersion1_1();

            set
            {
                // A null value is treated as an empty list. The setter only calls AddTagValue for
                // each entry and removes no tags for keys missing from the new list.
                foreach (var info in value ?? new ReadOnlyCollection<AppearanceInfo>(new List<AppearanceInfo>()))
                {
                    var key = info.Key.ToString();
                    // Adds the template only when the enum name does not already start with it
                    // (case-insensitive). For example, MeanCellSize becomes template +
                    // "MeanCellSize", the same form AddAppearanceValue writes.
                    if (!key.StartsWith(GlobalConstants.AppearanceKeyTemplate, StringComparison.OrdinalIgnoreCase))
                        key = string.Format("{0}{1}", GlobalConstants.AppearanceKeyTemplate, info.Key);
                    AddTagValue(key, info.Value);
                }
            }
        }

        /// <summary>
        /// Gets/sets camera factor.
        /// </summary>
        public float? CameraFactor
        {
            get
            {
                float? result;
                // Reads from Instrument for "1.0" and from tags otherwise, returning the out value
                // as it is with no fallback default.
                if (Version == version1)
                {
                    Instrument.Get(GlobalConstants.CameraFactor, out result);
                }
                else
                {
                    GetTagValue(GlobalConstants.CameraFactor, out result);
                }
                return result;
            }
            // Always writes a tag, so after GetMeasurementData raises Version the tag branch of
            // the getter finds it.
            set => AddTagValue(GlobalConstants.CameraFactor, value);
        }

        /// <summary>
        /// Gets/sets if the measurement was made in fluorescent mode.
        /// </summary>
        public bool? IsFluorescent
        {
            get
            {
                bool? result;
                // Follows the same layout rule as CameraFactor.
                if (Version == version1)
                {
                    Instrument.Get(GlobalConstants.IsFluorescent, out result);
                }
                else
                {
                    GetTagValue(GlobalConstants.IsFluorescent, out result);
                }
                return result;
            }
            set => AddTagValue(GlobalConstants.IsFluorescent, value);
        }

        /// <summary>
        /// Gets/sets the reflectivity data links.
        /// </summary>
        public ReadOnlyCollection<string> ReflectivityDataLink
        {
            get
            {
                if (Version == version1)
                {
                    // Only a JArray counts; any other stored shape leaves the cache unchanged.
                    // ToObject converts its elements into a list of strings.
                    if (Instrument.Get(GlobalConstants.ReflectivityDataLink) is JArray dataLinksArray)
                    {
                        _reflectivityDataLink = new ReadOnlyCollection<string>(dataLinksArray.ToObject<List<string>>());
                    }
                }
                else
                {
                    if (this.GetTagValue(GlobalConstants.ReflectivityDataLink) is JArray dataLinksArray)
                    {
                        _reflectivityDataLink = new ReadOnlyCollection<string>(dataLinksArray.ToObject<List<string>>());
                    }
                }
                return _reflectivityDataLink;
            }
            set
            {
                // The cache is updated first, so the getter returns this list even if the written
                // tag does not read back as a JArray.
                _reflectivityDataLink = value;
                AddTagValue(GlobalConstants.ReflectivityDataLink, _reflectivityDataLink);
            }
        }

        /// <summary>
        /// Gets/sets the topography data links.
        /// </summary>
        public ReadOnlyCollection<string> TopographyDataLink
        {
            get
            {
                if (Version == version1)
                {
                    // Mirrors ReflectivityDataLink, using its own cache and key.
                    if (Instrument.Get(GlobalConstants.TopographyDataLink) is JArray dataLinksArray)
                    {
                        _topoGraphyDataLink = new ReadOnlyCollection<string>(dataLinksArray.ToObject<List<string>>());
                    }
                }
                else
                {
                    if (this.GetTagValue(GlobalConstants.TopographyDataLink) is JArray dataLinksArray)
                    {
                        _topoGraphyDataLink = new ReadOnlyCollection<string>(dataLinksArray.ToObject<List<string>>());
                    }
                }
                return _topoGraphyDataLink;
            }
            set
            {
                _topoGraphyDataLink = value;
                AddTagValue(GlobalConstants.TopographyDataLink, _topoGraphyDataLink);
            }
        }

        /// <summary>
        /// Gets appearance values in version 1.
        /// </summary>
        private ReadOnlyCollection<AppearanceInfo> GetAppearanceInfosVersion1()
        {
            var appearanceValues = new List<AppearanceInfo>();
            // Keys(false) is filtered to non-null keys that begin with the template,
            // case-insensitively. Entries whose value does not read as a double are skipped.
            foreach (var key in Instrument.Keys(false)
                .Where(k => k != null && k.StartsWith(GlobalConstants.AppearanceKeyTemplate, StringComparison.OrdinalIgnoreCase)))
            {
                if (Instrument.TryGet(key, out double value))
                {
                    // Drops the text before the first '.' and rejoins the rest, e.g. "A.B.C" gives
                    // "B.C". A key with no '.' gives an empty string, which matches no
                    // AppearanceKey name and is skipped.
                    string appearanceKeyStr = string.Join(".", key.Split('.').Skip(1));
                    // Unknown names are dropped silently. "ReflectivityContrast" resolves through
                    // GetReflectivityContrast, so its key depends on MeasureMethod at read time.
                    if (TryConvertStringToAppearanceKey(appearanceKeyStr, out AppearanceKey appearanceKey))
                    {
                        appearanceValues.Add(new AppearanceInfo(appearanceKey, value));
                    }
                }
            }

            return new ReadOnlyCollection<AppearanceInfo>(appearanceValues);
        }

        /// <summary>
        /// Gets appearance values in version 1.1.
        /// </summary>
        private ReadOnlyCollection<AppearanceInfo> GetAppearanceInfosVersion1_1()
        {
            var appearanceValues = new List<AppearanceInfo>();
            // Replaces a null Tags with an empty list before querying, which also leaves the
            // property non-null afterwards.
            Tags = Tags ?? new List<TagInfo>();
            foreach (TagInfo tag in Tags
                .Where(t => t.Key != null && t.Key.StartsWith(GlobalConstants.AppearanceKeyTemplate, StringComparison.OrdinalIgnoreCase)))
            {
                // Tags whose value does not read as a double are skipped; the key suffix is
                // derived exactly as in the 1.0 reader.
                if (this.TryGetTagValue(tag.Key, out double value))
                {
                    string appearanceKeyStr = string.Join(".", tag.Key.Split('.').Skip(1));
                    if (TryConvertStringToAppearanceKey(appearanceKeyStr, out AppearanceKey appearanceKey))
                    {
                        appearanceValues.Add(new AppearanceInfo(appearanceKey, value));
                    }
                }
            }

            return new ReadOnlyCollection<AppearanceInfo>(appearanceValues);
        }

        /// <summary>
        /// Adds appearance value to collection.
        /// </summary>
        /// <param name="key">The appearance key.</param>
        /// <param name="value">The appearance value.</param>
        public void AddAppearanceValue(AppearanceKey key, double value)
        {
            // Builds the key as the template followed by the enum name, e.g. template +
            // "FillFactor", which is the first form the string lookup tries. It always writes a
            // tag, even on a 1.0 measurement.
            AddTagValue($"{GlobalConstants.AppearanceKeyTemplate}{key}", value);
        }

        /// <summary>
        /// Gets appearance value from collection.
        /// </summary>
        /// <param name="key">The appearance key.</param>
        /// <returns>The value for that key, or null if not found.</returns>
        public double? GetAppearanceValue(AppearanceKey key)
        {
            // Each key is tried under its enum name first, and only when that yields null under an
            // alternate name. For example, ReflectivityHills tries "ReflectivityHills" and then
            // "RelfectivityHills".
            switch (key)
            {
                case AppearanceKey.ReflectivityHills:
                    var hillsValue = GetAppearanceValue($"{key}");
                    return hillsValue ?? GetAppearanceValue(appearanceMisspelledReflectivityHills);
                case AppearanceKey.ReflectivityValleys:
                    var valleysValue = GetAppearanceValue($"{key}");
                    return valleysValue ?? GetAppearanceValue(appearanceMisspelledReflectivityValleys);
                case AppearanceKey.CellSizeMinimum:
                    var cellSizeMinimum = GetAppearanceValue($"{key}");
                    return cellSizeMinimum ?? GetAppearanceValue(appearanceMinCellSize);
                case AppearanceKey.CellSizeMaximum:
                    var cellSizeMaximum = GetAppearanceValue($"{key}");
                    return cellSizeMaximum ?? GetAppearanceValue(appearanceMaxCellSize);
                // All three contrast keys fall back to the same generic "ReflectivityContrast"
                // entry. One stored generic value therefore answers for each of them, whichever
                // MeasureMethod is set.
                case AppearanceKey.ReflectivityContrastIndicatrix:
                case AppearanceKey.ReflectivityContrastFine:
                case AppearanceKey.ReflectivityContrastLeather:
                    var ret = GetAppearanceValue($"{key}");
                    return ret ?? GetAppearanceValue(appearanceReflectivityContrast);
                default:
                    // Every other key has a single spelling and no fallback.
                    return GetAppearanceValue($"{key}");
            }
        }

        /// <summary>
        /// Gets appearance value by string.
        /// </summary>
        /// <param name="key">Key as a string.</param>
        /// <returns>The appearance value, null if it does not exist.</returns>
        private double? GetAppearanceValue(string key)
        {
            // Within the chosen layout, the prefixed key wins over the bare key. With both
            // template + "FillFactor" and "FillFactor" stored, the prefixed value is returned;
            // null means neither reads as a double.
            if (Version == version1)
            {
                if (Instrument.TryGet(GlobalConstants.AppearanceKeyTemplate + key, out double value))
                    return value;
                if (Instrument.TryGet(key, out double oldValue))
                    return oldValue;
            }
            else
            {
                if (TryGetTagValue(GlobalConstants.AppearanceKeyTemplate + key, out double value))
                    return value;
                if (TryGetTagValue(key, out double oldValue))
                    return oldValue;
            }
            return null;
        }

        /// <summary>
        /// Converts key string to AppearanceKey enum.
        /// </summary>
        /// <param name="key">The key string.</param>
        /// <param name="result">The resulting key.</param>
        /// <returns>True if successful, otherwise false.</returns>
        /// <exception cref="ArgumentNullException">Throws ArgumentNullException if key is null.</exception>
        public bool TryConvertStringToAppearanceKey(string key, out AppearanceKey result)
        {
            // Null is rejected with an exception, whereas an unknown name only returns false.
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            // Removes every case-insensitive match of the template anywhere in the string, so
            // prefixed and bare names both reduce to the bare name. The switch below then compares
            // exactly and case-sensitively.
            var str = Regex.Replace(key, GlobalConstants.AppearanceKeyTemplate, string.Empty, RegexOptions.IgnoreCase);

            // Assigned up front because an out parameter must be set on every path. On a false
            // return it still holds CellSizeMaximum, so callers must check the return value.
            result = AppearanceKey.CellSizeMaximum;
            switch (str)
            {
                case appearanceMaxCellSize:
                case "CellSizeMaximum":
                    result = AppearanceKey.CellSizeMaximum;
                    break;
                case appearanceMinCellSize:
                case "CellSizeMinimum":
                    result = AppearanceKey.CellSizeMinimum;
                    break;
                case "CellSizeDeviation":
                    result = AppearanceKey.CellSizeDeviation;
                    break;
                case "FillFactor":
                    result = AppearanceKey.FillFactor;
                    break;
                case "IndicatrixChartSize":
                    result = AppearanceKey.IndicatrixChartSize;
                    break;
                case "MeanCellSize":
                    result = AppearanceKey.MeanCellSize;
                    break;
                case "MeanCellAmplitude":
                    result = AppearanceKey.MeanCellAmplitude;
                    break;
                case "MeanPeakDistance":
                    result = AppearanceKey.MeanPeakDistance;
                    break;
                case "MeanHillSize":
                    result = AppearanceKey.MeanHillSize;
                    break;
                case "MeanLocalAmplitude":
                    result = AppearanceKey.MeanLocalAmplitude;
                    break;
                case "MeanReflectivity":
                    result = AppearanceKey.MeanReflectivity;
                    break;
                case "NumberOfCells":
                    result = AppearanceKey.NumberOfCells;
                    break;
                // The generic contrast name has no enum member of its own. It becomes the Fine,
                // Indicatrix or Leather variant according to MeasureMethod.
                case appearanceReflectivityContrast:
                    result = GetReflectivityContrast();
                    break;
                case "ReflectivityContrastIndicatrix":
                    result = AppearanceKey.ReflectivityContrastIndicatrix;
                    break;
                case "ReflectivityContrastFine":
                    result = AppearanceKey.ReflectivityContrastFine;
                    break;
                case "ReflectivityContrastLeather":
                    result = AppearanceKey.ReflectivityContrastLeather;
                    break;
                // Accepts the alternate spelling alongside the enum name, matching the fallbacks
                // in GetAppearanceValue.
                case appearanceMisspelledReflectivityHills:
                case "ReflectivityHills":
                    result = AppearanceKey.ReflectivityHills;
                    break;
                case appearanceMisspelledReflectivityValleys:
                case "ReflectivityValleys":
                    result = AppearanceKey.ReflectivityValleys;
                    break;
                case "Zheight":
                    result = AppearanceKey.Zheight;
                    break;
                case "PeaknessZ":
                    result = AppearanceKey.PeaknessZ;
                    break;
                case "NumberOfCellsInverted":
                    result = AppearanceKey.NumberOfCellsInverted;
                    break;
                case "MeanCellSizeInverted":
                    result = AppearanceKey.MeanCellSizeInverted;
                    break;
                case "MeanCellAmplitudeInverted":
                    result = AppearanceKey.MeanCellAmplitudeInverted;
                    break;
                case "MeanReflectivityInverted":
                    result = AppearanceKey.MeanReflectivityInverted;
                    break;
                case "ReflectivityContrastLeatherInverted":
                    result = AppearanceKey.ReflectivityContrastLeatherInverted;
                    break;
                case "ReflectivityHillsInverted":
                    result = AppearanceKey.ReflectivityHillsInverted;
                    break;
                case "ReflectivityValleysInverted":
                    result = AppearanceKey.ReflectivityValleysInverted;
                    break;
                case "MeanHillSizeInverted":
                    result = AppearanceKey.MeanHillSizeInverted;
                    break;
                case "FillFactorInverted":
                    result = AppearanceKey.FillFactorInverted;
                    break;
                case "CellSizeMaximumInverted":
                    result = AppearanceKey.CellSizeMaximumInverted;
                    break;
                case "CellSizeMinimumInverted":
                    result = AppearanceKey.CellSizeMinimumInverted;
                    break;
                case "CellSizeDeviationInverted":
                    result = AppearanceKey.CellSizeDeviationInverted;
                    break;
                case "ReflectivityRms":
                    result = AppearanceKey.ReflectivityRms;
                    break;
                // Any other text, including a name in different letter case, returns false with
                // result left at CellSizeMaximum.
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the reflectivity appearance information for a profiler measurement by determining the actual measurement method.
        /// </summary>
        private AppearanceKey GetReflectivityContrast()
        {
            // Goes through the MeasureMethod getter, so the layout rule and the Fine default
            // apply. A 1.0 measurement storing Indicatrix in Instrument gives
            // ReflectivityContrastIndicatrix.
            switch (MeasureMethod)
            {
                case MeasureMethod.Fine:
                    return AppearanceKey.ReflectivityContrastFine;

                case MeasureMethod.Indicatrix:
                    return AppearanceKey.ReflectivityContrastIndicatrix;

                // Default, Leather, CoarsePaint and Reflectivity all map to the Leather variant.
                default:
                    return AppearanceKey.ReflectivityContrastLeather;
            }
        }

        /// <summary>
        /// Gets the MeasurementData from the ANInstrumentBase. Fixes the output for spectro2profiler.
        /// </summary>
        public override MeasurementData GetMeasurementData()
        {
            // Branches are tested in order, so a key matching the appearance template is handled
            // as appearance even if it also starts with another constant. Matching is by prefix,
            // so longer keys that begin with a constant are included.
            foreach (var key in Instrument.Keys(false))
            {
                if (key.StartsWith(GlobalConstants.AppearanceKeyTemplate, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The key already carries the template, so the first lookup tries a doubled
                    // prefix and the bare-key lookup finds the stored entry. Version is still the
                    // loaded one here, so a 1.0 measurement is read from Instrument.
                    var value = GetAppearanceValue(key);
                    // The entry is copied only if it reads as a double and converts to a known
                    // key, but it is removed from Instrument either way. A generic contrast key
                    // gives the same result in any key order: once the MeasureMethod entry is
                    // moved, the getter finds it as a tag.
                    if (value.HasValue && TryConvertStringToAppearanceKey(key, out var newKey))
                    {
                        AddAppearanceValue(newKey, value.Value);
                    }
                    Instrument.Remove(key);
                }
                else if (key.StartsWith(GlobalConstants.MeasureMethod, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The self-assignment does the move: the getter reads through the
                    // still-current layout and the setter writes a tag before the Instrument entry
                    // is removed. With nothing stored, the Fine default is what gets written.
                    MeasureMethod = this.MeasureMethod;
                    Instrument.Remove(key);
                }
                else if (key.StartsWith(GlobalConstants.CameraFactor, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Performs the same read-then-write move; CameraFactor and IsFluorescent have
                    // no default, so whatever the getter returns is written.
                    CameraFactor = this.CameraFactor;
                    Instrument.Remove(key);
                }
                else if (key.StartsWith(GlobalConstants.IsFluorescent, StringComparison.InvariantCultureIgnoreCase))
                {
                    IsFluorescent = this.IsFluorescent;
                    Instrument.Remove(key);
                }
                else if (key.StartsWith(GlobalConstants.TopographyDataLink, StringComparison.InvariantCultureIgnoreCase))
                {
                    // For the link lists, the getter also refreshes the cache from the Instrument
                    // JArray before the setter writes it as a tag.
                    TopographyDataLink = TopographyDataLink;
                    Instrument.Remove(key);
                }
                else if (key.StartsWith(GlobalConstants.ReflectivityDataLink, StringComparison.InvariantCultureIgnoreCase))
                {
                    ReflectivityDataLink = this.ReflectivityDataLink;
                    Instrument.Remove(key);
                }
            }
            // Raised only after the loop, because the getters used inside it must still read the
            // 1.0 layout. From here on every getter reads the tags written above.
            Version = latestVersion;
            // Delegates to the base implementation only once Instrument and Version have been
            // converted.
            return base.GetMeasurementData();
        }
    }
}
