using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Microsoft.CSharp.RuntimeBinder;

namespace AN.Serialization.Measurement.Extensions
{
    /// <summary>
    /// Provides a set of quick use extensions for manipulation and use of a
    /// <see cref="MeasurementData"/> object.
    /// </summary>
    public static class MeasurementDataExtension
    {
        /// <summary>
        /// Will attempt to get the value from the dictionary for a given key.
        /// </summary>
        /// <typeparam name="T">The type to convert the value too.</typeparam>
        /// <param name="dict">The dictionary to get the value on.</param>
        /// <param name="key">The key to look for.</param>
        /// <param name="result">The conveted result.</param>
        /// <returns>
        /// <c>True</c> when the <paramref name="key"/> is located and is successfully
        /// converted to the type that is specified; <c>False</c> when the
        /// <paramref name="key"/> is not located.
        /// </returns>
        public static bool TryGetValue<T>(this Dictionary<string, object> dict, string key, out T result)
        {
            // An empty dictionary returns before any key scan is made.
            if (dict == null || dict.Count == 0)
            {
                result = default(T);
                return false;
            }
            // The lookup falls back to ignoring case, so "Temp" finds a stored "temp".
            var realKey = dict.GetKeyIgnoreCaseOrEmpty(key);
            if (string.IsNullOrEmpty(realKey))
            {
                result = default(T);
                return false;
            }

            // Value
            dynamic value = dict[realKey];
            // A stored null is reported the same way as a missing key: false with the default
            // value.
            if (value == null)
            {
                result = default(T);
                return false;
            }

            // Change Types
            bool converted = Conversion.TryConvert(value, out result);
            // A conversion that reports success but still yields null counts as a failure, so a
            // true result always carries a non-null value.
            return result != null && converted;
        }

        /// <summary>
        /// Adds the key/value, or updates the specified value for the given key, or deletes the key
        /// when the value is <c>Null</c>.
        /// </summary>
        /// <param name="dict">The dictionary to update/add the value too.</param>
        /// <param name="key">The key to locate or add.</param>
        /// <param name="value">The value.</param>
        public static void AddUpdateOrDelete(this Dictionary<string, object> dict, string key, object value)
        {
            if (dict == null)
            {
                return;
            }
            var realKey = dict.GetKeyIgnoreCaseOrEmpty(key);
            if (!string.IsNullOrEmpty(realKey))
            {
                if (value == null)
                {
                    // Passing null removes the matched entry, whatever its casing.
                    dict.Remove(realKey);
                }
                else
                {
                    dict[realKey] = value;
                }
                return;
            }
            if (value != null)
            {
                // A new key is stored with the caller's casing. When a key already exists, it
                // keeps its stored casing when updated.
                dict.Add(key, value);
            }
        }

        /// <summary>
        /// Adds the instrument data, will update if the key exists.
        /// </summary>
        public static void AddInstrumentData(this MeasurementData measurementData, string key, object value)
        {
            if (measurementData == null) return;
            // The dictionary is created on first use. A call with a null value still leaves an
            // empty dictionary behind.
            measurementData.InstrumentData = measurementData.InstrumentData ?? new Dictionary<string, object>();
            measurementData.InstrumentData.AddUpdateOrDelete(key, value);
        }

        /// <summary>
        /// Gets the instrument data, will return false and the result will be null if
        /// the key does not exist or is <c>Null</c>.
        /// </summary>
        public static bool TryGetInstrumentData<T>(this MeasurementData measurementData, string key, out T value)
        {
            // A null record or dictionary reaches TryGetValue as a null dictionary, which returns
            // false with the default value.
            return (measurementData?.InstrumentData).TryGetValue(key, out value);
        }

        /// <summary>
        /// Gets the instrument data, will return <c>Null</c> if the key does not exist or
        /// the <c>Value</c> of the key is <c>Null</c>.
        /// </summary>
        public static object GetInstrumentData(this MeasurementData measurementData, string key)
        {
            return (measurementData?.InstrumentData).GetData(key);
        }

        /// <summary>
        /// Gets the instrument data, will return false and the result will be null if
        /// the key does not exist, or is <c>Null</c>, or the <c>Value</c> is not an instance
        /// a <see cref="Double"/>.
        /// </summary>
        public static bool GetInstrumentData(this MeasurementData measurementData, string key, out double value)
        {
            // This uses the same conversion as the generic overload, so the stored value is
            // converted to double rather than only accepted when it is already a double.
            return (measurementData?.InstrumentData).TryGetValue(key, out value);
        }

        /// <summary>
        /// Adds the texture data, will update if the key exists.
        /// </summary>
        public static void AddTextureData(this MeasurementData measurementData, string key, object value)
        {
            if (measurementData == null) return;
            // The dictionary is created on first use, as for instrument data. A null value still
            // leaves an empty dictionary.
            measurementData.TextureData = measurementData.TextureData ?? new Dictionary<string, object>();
            measurementData.TextureData.AddUpdateOrDelete(key, value);
        }

        /// <summary>
        /// Gets the texture data, will return false and the result will be null if
        /// the key does not exist or is <c>Null</c>.
        /// </summary>
        public static bool TryGetTextureData<T>(this MeasurementData measurementData, string key, out T value)
        {
            return (measurementData?.TextureData).TryGetValue(key, out value);
        }

        /// <summary>
        /// Gets the texture data, will return <c>Null</c> if the key does not exist or
        /// the <c>Value</c> of the key is <c>Null</c>.
        /// </summary>
        public static dynamic GetTextureData(this MeasurementData measurementData, string key)
        {
            return (measurementData?.TextureData).GetData(key);
        }

        /// <summary>
        /// Deletes the texture data for a given key, and returns the value that was removed;
        /// returns <c>Null</c> when the <paramref name="key"/> was not removed or was not found.
        /// </summary>
        public static object DeleteTextureData(this MeasurementData measurementData, string key)
        {
            var value = (measurementData?.TextureData).GetData(key);
            // GetData cannot tell a stored null from a missing key. An entry holding null is
            // therefore left in place, and null is returned.
            if (value != null)
            {
                (measurementData?.TextureData).DeleteData(key);
            }
            return value;
        }

        /// <summary>
        /// Adds the color data, will update if the key exists.
        /// </summary>
        public static void AddColorData(this MeasurementData measurementData, string key, object value)
        {
            if (measurementData == null) return;
            // The dictionary is created on first use, as for instrument data. A null value still
            // leaves an empty dictionary.
            measurementData.ColorData = measurementData.ColorData ?? new Dictionary<string, object>();
            measurementData.ColorData.AddUpdateOrDelete(key, value);
        }

        /// <summary>
        /// Gets the color data, will return <c>Null</c> if the key does not exist or
        /// the <c>Value</c> of the key is <c>Null</c>.
        /// </summary>
        public static object GetColorData(this MeasurementData measurementData, string key)
        {
            return (measurementData?.ColorData).GetData(key);
        }

        /// <summary>
        /// Adds the tag data, will update if the key exists.
        /// </summary>
        public static void AddTag(this MeasurementData measurementData, string key, object value)
        {
            // Tags ignore a null value rather than deleting the entry, so a tag cannot be removed
            // through this method.
            if (measurementData == null || value == null) return;
            measurementData.Tags = measurementData.Tags ?? new Dictionary<string, object>();
            measurementData.Tags.AddData(key, value);
        }

        /// <summary>
        /// Gets the tag data.
        /// </summary>
        public static object GetTag(this MeasurementData measurementData, string key)
        {
            return (measurementData?.Tags).GetData(key);
        }

        /// <summary>
        /// Adds the key and/or updated the value of the key, will bypass any <c>Null</c> test.
        /// </summary>
        public static void AddData(this Dictionary<string, object> data, string key, object value)
        {
            // A null dictionary is ignored. Callers that need storage must create the dictionary
            // first, as AddTag does.
            if (data == null) return;
            var realKey = data.GetKeyIgnoreCaseOrEmpty(key);
            if (string.IsNullOrEmpty(realKey))
            {
                // Unlike AddUpdateOrDelete, this stores null values as well, so an entry can exist
                // with a null value.
                data.Add(key, value);
                return;
            }
            data[realKey] = value;
        }

        /// <summary>
        /// Gets the value of the key or <c>Null</c> when the key is not found, or
        /// the value is <c>Null</c>.
        /// </summary>
        public static object GetData(this Dictionary<string, object> data, string key)
        {
            if (data == null) return null;
            var realKey = data.GetKeyIgnoreCaseOrEmpty(key);
            // Null is returned both for a missing key and for a stored null value.
            return !string.IsNullOrEmpty(realKey) ? data[realKey] : null;
        }

        /// <summary>
        /// Removes the key/value from the dictionary.
        /// </summary>
        public static void DeleteData(this Dictionary<string, object> data, string key)
        {
            if (data == null) return;
            var realKey = data.GetKeyIgnoreCaseOrEmpty(key);
            // A missing key leaves the dictionary unchanged and raises no error.
            if (string.IsNullOrEmpty(realKey)) return;
            data.Remove(realKey);
        }

        /// <summary>
        /// Gets the key as is within the given dictionary, returns empty string when the
        /// key is not found.
        /// <para>
        /// The existing key will be returned as is, trying first to locate the exact key, then
        /// falls back to looking for the key in a case insensitive search.
        /// </para>
        /// </summary>
        private static string GetKeyIgnoreCaseOrEmpty(this Dictionary<string, object> dict, string key)
        {
            if (dict == null) return string.Empty;
            // The exact match is tried first, so when stored keys differ only by case, the one
            // matching the caller's casing wins. Otherwise the first case-insensitive match in the
            // dictionary's enumeration order is returned.
            if (dict.ContainsKey(key)) return key;
            // This fallback scans every key, so a lookup that misses the exact key costs time
            // proportional to the entry count.
            foreach (var origKey in dict.Keys)
            {
                // Ordinal comparison ignores culture, so matching gives the same result on every
                // machine.
                if (origKey.Equals(key, StringComparison.OrdinalIgnoreCase)) return origKey;
            }
            return string.Empty;
        }
    }
}
