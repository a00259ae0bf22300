/*
 * Stores descriptive data about one instrument behind a string-keyed interface. Add and Get match
 * a fixed set of keys without regard to case and map them onto typed properties. Every other key
 * lives in the SpecificInfo list as key/value entries. TryGet builds on Get, converting the raw
 * object with Conversion.TryConvert. Keys lists the stored key names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AN.Serialization.Measurement;

namespace AN.Serialization.Instruments
{
    public class InstrumentInfo
    {
        public string Name { get; set; }

        public InstrumentType Type { get; set; }

        public string TypeName { get; set; }

        public string SubType { get; set; }

        public string DriverVersions { get; set; }

        public string FirmwareVersions { get; set; }

        public DateTime? LastCalibrated { get; set; }

        public bool? Calibrated { get; set; }

        /// <summary>
        /// The reference is read-only but the list is not. Entries added directly bypass the
        /// routing done by Add.
        /// </summary>
        public List<InstrumentSpecificInfo> SpecificInfo { get; } = new List<InstrumentSpecificInfo>();

        #region HelperMethods

        /// <summary>
        /// Text properties receive the value through string interpolation, so a null value stores
        /// an empty string, which Get then reports as null.
        /// </summary>
        public void Add(string key, object value)
        {
            if (string.Equals(key, "name", StringComparison.OrdinalIgnoreCase))
            {
                Name = $"{value}";
            }
            else if (string.Equals(key, "type", StringComparison.OrdinalIgnoreCase))
            {
                InstrumentType t;
                // If the conversion fails, Type keeps its previous value rather than being reset.
                if (Serialization.Measurement.Conversion.TryConvert($"{value}", out t))
                {
                    Type = t;
                }
            }
            else if (string.Equals(key, "typename", StringComparison.OrdinalIgnoreCase))
            {
                TypeName = $"{value}";
            }
            else if (string.Equals(key, "subtype", StringComparison.OrdinalIgnoreCase))
            {
                SubType = $"{value}";
            }
            else if (string.Equals(key, "lastcalibrated", StringComparison.OrdinalIgnoreCase))
            {
                DateTime ls;
                if (Serialization.Measurement.Conversion.TryConvert($"{value}", out ls))
                {
                    LastCalibrated = ls;
                }
            }
            else if (string.Equals(key, "calibrated", StringComparison.OrdinalIgnoreCase))
            {
                bool c;
                if (Serialization.Measurement.Conversion.TryConvert($"{value}", out c))
                {
                    Calibrated = c;
                }
            }
            else if (string.Equals(key, "driver", StringComparison.OrdinalIgnoreCase))
            {
                DriverVersions = $"{value}";
            }
            else if (string.Equals(key, "firmware", StringComparison.OrdinalIgnoreCase))
            {
                FirmwareVersions = $"{value}";
            }
            else
            {
                // Only the first case-insensitive match is considered. A null value deletes that
                // entry, and a non-null value replaces it. A new key is added even when its value
                // is null.
                var existing = SpecificInfo.FirstOrDefault(s => s.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
                if (existing != null)
                {
                    if (value != null)
                    {
                        existing.Value = value;
                    }
                    else
                    {
                        SpecificInfo.Remove(existing);
                    }
                }
                else
                {
                    SpecificInfo.Add(new InstrumentSpecificInfo(key, value));
                }
            }
        }

        /// <summary>
        /// Discards TryGet's success flag. The caller gets whatever TryGet left in result, which
        /// may be a default value.
        /// </summary>
        public void Get<T>(string key, out T result)
        {
            TryGet(key, out result);
        }

        /// <summary>
        /// Lists the key names for the fixed properties. "Driver" and "Firmware" are the key names,
        /// not the property names DriverVersions and FirmwareVersions.
        /// </summary>
        private static readonly string[] keyWords = { nameof(Name),
                                                      nameof(Type),
                                                      nameof(TypeName),
                                                      nameof(SubType),
                                                      nameof(LastCalibrated),
                                                      nameof(Calibrated),
                                                      "Driver",
                                                      "Firmware"
                                                    };


        /// <summary>
        /// Empty Name, SubType, driver and firmware strings are reported as null, but TypeName is
        /// returned as is. Type is an enum, so it is never null; it returns the default member if
        /// never set.
        /// </summary>
        public object Get(string key)
        {
            if (string.Equals(key, "name", StringComparison.OrdinalIgnoreCase))
            {
                return string.IsNullOrEmpty(Name) ? null : Name;
            }
            if (string.Equals(key, "type", StringComparison.OrdinalIgnoreCase))
            {
                return Type;
            }
            if (string.Equals(key, "typename", StringComparison.OrdinalIgnoreCase))
            {
                return TypeName;
            }
            if (string.Equals(key, "subtype", StringComparison.OrdinalIgnoreCase))
            {
                return string.IsNullOrEmpty(SubType) ? null : SubType;
            }
            if (string.Equals(key, "lastcalibrated", StringComparison.OrdinalIgnoreCase))
            {
                return LastCalibrated;
            }
            if (string.Equals(key, "calibrated", StringComparison.OrdinalIgnoreCase))
            {
                return Calibrated;
            }
            if (string.Equals(key, "driver", StringComparison.OrdinalIgnoreCase))
            {
                return string.IsNullOrEmpty(DriverVersions) ? null : DriverVersions;
            }
            if (string.Equals(key, "firmware", StringComparison.OrdinalIgnoreCase))
            {
                return string.IsNullOrEmpty(FirmwareVersions) ? null : FirmwareVersions;
            }

            // Keys that match neither a fixed property nor an entry give null, the same result as
            // an entry holding null.
            if (SpecificInfo != null && SpecificInfo.Any())
            {
                var existing = SpecificInfo.FirstOrDefault(s => s.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
                if (existing != null)
                {
                    return existing.Value;
                }
            }
            return null;
        }

        public bool TryGet<T>(string key, out T result)
        {
            var value = Get(key);
            // The dynamic cast defers choosing the TryConvert overload until run time, based on
            // the actual type of the stored value.
            bool converted = Conversion.TryConvert((dynamic)value, out result);
            // Success needs both a successful conversion and a non-null result. For a non-nullable
            // T the boxed result is never null, so only the conversion flag matters. For T =
            // bool?, an unset Calibrated gives false.
            return (object)result != null & converted;
        }
    
    
        /// <summary>
        /// Keywords come first when requested, then specific keys in the order they were inserted.
        /// Through Add no specific key can equal a keyword, since those keys are routed to
        /// properties.
        /// </summary>
        public List<string> Keys(bool includeKeyWords = false)
        {
            var list = new List<string>();
            if (includeKeyWords)
            {
                list.AddRange(keyWords);
            }
            if (SpecificInfo != null && SpecificInfo.Any())
            {
                list.AddRange(SpecificInfo.Select(info => info.Key));
            }
            return list;
        }

        /// <summary>
        /// Only removes SpecificInfo entries. Fixed keys such as "name" are left untouched, and
        /// clearing them goes through Add.
        /// </summary>
        public void Remove(string key)
        {
            if (SpecificInfo == null || !SpecificInfo.Any()) return;

            var existing = SpecificInfo.FirstOrDefault(s => s.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
            if (existing != null)
            {
                SpecificInfo.Remove(existing);
            }
        }

        # endregion
    }
}
