/*
 * Extension helpers that keep keyed values in four dictionaries on a MeasurementData: instrument,
 * texture, color and tag data. Each dictionary is created on its first add. Instrument, texture
 * and color adds go through AddUpdateOrDelete, where a null value removes the key. Tag adds go
 * through AddData, which can also update an entry whose key differs only by a lowercase first
 * letter. Reads and deletes go through GetData and DeleteData, which try the key as given and then
 * with its first character lowercased.
 */
using System;
using System.Collections.Generic;

namespace AN.Serialization.Measurement
{
	public static class MeasurementDataExtension
	{
		/// <summary>
		/// A null value means delete: an existing key is removed and a missing key is left absent.
		/// Otherwise the value replaces or adds the entry. Only the exact key is matched here, with
		/// no lowercase fallback.
		/// </summary>
		public static void AddUpdateOrDelete(Dictionary<string, object> dict, string key, dynamic value)
		{
			if (dict.ContainsKey(key))
			{
				if (value == null)
				{
					dict.Remove(key);
				}
				else
				{
					dict[key] = value; // if exist value, then replace.
				}
			}
			else
			{
				if (value != null)
				{
					dict.Add(key, value); // if value is not null, then add to dictionary
				}
			}
		}

		public static void AddInstrumentData(this MeasurementData measurementData, string key, dynamic value)
		{
			// The dictionary is created on first use, so later calls for this category see the
			// same instance.
			measurementData.InstrumentData = measurementData.InstrumentData ?? new Dictionary<string, object>();
			AddUpdateOrDelete(measurementData.InstrumentData, key, value);
		}

		public static object GetInstrumentData(this MeasurementData measurementData, string key)
		{
			return GetData(measurementData.InstrumentData, key);
		}

		public static bool GetInstrumentData(this MeasurementData measurementData, string key, out double value)
		{
			var v = GetData(measurementData.InstrumentData, key);
			if (v != null)
			{
				// This is an unboxing cast, so it throws InvalidCastException if the stored object
				// is not a boxed double, for example a boxed int.
				value = (double)v;
				return true;
			}

			// NaN with false means no value was found under the key or its lowercase-first
			// variant.
			value = double.NaN;
			return false;
		}

		public static void AddTextureData(this MeasurementData measurementData, string key, dynamic value)
		{
			measurementData.TextureData = measurementData.TextureData ?? new Dictionary<string, object>();
			AddUpdateOrDelete(measurementData.TextureData, key, value);
		}

		public static object GetTextureData(this MeasurementData measurementData, string key)
		{
			return GetData(measurementData.TextureData, key);
		}

		public static object DeleteTextureData(this MeasurementData measurementData, string key)
		{
			// The value is looked up first so the removed object can be returned. DeleteData
			// applies the same key fallback, so it removes the entry GetData found.
			var v = GetData(measurementData.TextureData, key);
			if (v != null)
			{
				DeleteData(measurementData.TextureData, key);
			}

			return v;
		}

		public static void AddColorData(this MeasurementData measurementData, string key, dynamic value)
		{
			measurementData.ColorData = measurementData.ColorData ?? new Dictionary<string, object>();
			AddUpdateOrDelete(measurementData.ColorData, key, value);
		}

		public static object GetColorData(this MeasurementData measurementData, string key)
		{
			return GetData(measurementData.ColorData, key);
		}

		public static void AddTag(this MeasurementData measurementData, string key, dynamic value)
		{
			// Null tags are dropped here rather than deleted, so AddTag cannot remove an existing
			// tag.
			if (value == null) return;
			measurementData.Tags = measurementData.Tags ?? new Dictionary<string, object>();
			AddData(measurementData.Tags, key, value);
		}

		public static object GetTag(this MeasurementData measurementData, string key)
		{
			return GetData(measurementData.Tags, key);
		}

		public static void AddData(IDictionary<string, object> data, string key, dynamic value)
		{
			if (data == null)
			{
				return;
			}

			if (data.ContainsKey(key))
			{
				data[key] = value;
			}
			else
			{
				// Example: with "gain" stored, AddData(data, "Gain", v) overwrites "gain" instead
				// of adding a second entry.
				var newKey = char.ToLower(key[0]) + key.Substring(1);
				if (data.ContainsKey(newKey))
				{
					data[newKey] = value;
				}
				else
				{
					// A new entry keeps the caller's casing.
					data.Add(key, value);
				}
			}
		}

		public static dynamic GetData(IReadOnlyDictionary<string, object> data, string key)
		{
			if (data != null && data.ContainsKey(key))
			{
				return data[key];
			}
			else
			{
				// Example: GetData(data, "Gain") returns the value stored under "gain" when "Gain"
				// itself is absent; it returns null if neither key exists or the dictionary is
				// null.
				var newKey = char.ToLower(key[0]) + key.Substring(1);
				if (data != null && data.ContainsKey(newKey))
				{
					return data[newKey];
				}
			}

			return null;
		}

		public static void DeleteData(IDictionary<string, object> data, string key)
		{
			if (data != null && data.ContainsKey(key))
			{
				data.Remove(key);
			}
			else
			{
				var newKey = char.ToLower(key[0]) + key.Substring(1);
				if (data != null && data.ContainsKey(newKey))
				{
					data.Remove(newKey);
				}
			}
		}
	}
}
