/*
 * Describes an instrument type and its type-level settings. Add and Get map a few fixed keys onto
 * typed properties through a case-sensitive switch over listed spellings. Any other key goes to
 * SpecificInfo, matched without regard to case. This differs from InstrumentInfo, whose fixed keys
 * ignore case entirely.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AN.Serialization.Instruments
{
    public class InstrumentTypeInfo
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public InstrumentType TypeCode { get; set; }

        public string FirmwareVersions { get; set; }

        public string Manufacturer { get; set; }

        /// <summary>
        /// Has no initializer, so it is null until a caller assigns a list.
        /// </summary>
        public List<GeometryInfo> Geometries { get; set; }

        public List<InstrumentTypeSpecificInfo> SpecificInfo { get; } = new List<InstrumentTypeSpecificInfo>();


        /// <summary>
        /// A public, non-readonly static field. Keys copies whatever array this field holds at the
        /// time of the call.
        /// </summary>
        public static string[] KeyWords = { nameof(Name),
                                            nameof(Description),
                                            nameof(TypeCode),
                                            "Firmware",
                                            nameof(Manufacturer)
                                           };

        #region HelperMethods

        public void Add(string key, object value)
        {
            // Only the spellings listed are fixed keys. For example, "NAME" falls through to
            // default and is stored in SpecificInfo, and Get("NAME") then reads that entry, not
            // Name.
            switch (key)
            {
                case "name":
                case "Name":
                    Name = $"{value}";
                    break;

                case "description":
                case "Description":
                    Description = $"{value}";
                    break;

                case "typecode":
                case "typeCode":
                case "TypeCode":
                    InstrumentType t;
                    // Parses without regard to case and also accepts numeric text. If parsing
                    // fails, TypeCode keeps its previous value.
                    if (Enum.TryParse($"{value}", true, out t))
                    {
                        TypeCode = t;
                    }
                    break;

                case "firmware":
                case "Firmware":
                    FirmwareVersions = $"{value}";
                    break;

                case "manufacturer":
                case "Manufacturer":
                    Manufacturer = $"{value}";
                    break;

                default:
                    // Keeps the first case-insensitive match. A null value removes it, while a new
                    // key is added even with a null value.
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
                        SpecificInfo.Add(new InstrumentTypeSpecificInfo(key, value));
                    }
                    break;
            }
        }

        public object Get(string key)
        {
            switch (key)
            {
                case "name":
                case "Name":
                    return string.IsNullOrEmpty(Name) ? null : Name;

                case "description":
                case "Description":
                    return string.IsNullOrEmpty(Description) ? null : Description;

                case "typecode":
                case "typeCode":
                case "TypeCode":
                    // An enum, so this returns the default member when never set, never null.
                    return TypeCode;

                case "firmware":
                case "Firmware":
                    return string.IsNullOrEmpty(FirmwareVersions) ? null : FirmwareVersions;

                case "manufacturer":
                case "Manufacturer":
                    return string.IsNullOrEmpty(Manufacturer) ? null : Manufacturer;

                default:
                    if (SpecificInfo != null && SpecificInfo.Any())
                    {
                        // Returns the first matching entry; any later duplicates are never
                        // reached.
                        foreach (var info in SpecificInfo)
                        {
                            if (info.Key.Equals(key, StringComparison.OrdinalIgnoreCase))
                            {
                                return info.Value;
                            }
                        }
                    }
                    return null;
            }
        }

        public List<string> Keys(bool includeKeyWords = false)
        {
            var list = new List<string>();
            if (includeKeyWords)
            {
                list.AddRange(KeyWords);
            }
            if (SpecificInfo != null && SpecificInfo.Any())
            {
                list.AddRange(SpecificInfo.Select(info => info.Key));
            }
            return list;
        }
        # endregion
    }

    /// <summary>
    /// Serves as the entry type stored in InstrumentTypeInfo.SpecificInfo.
    /// </summary>
    public class InstrumentTypeSpecificInfo : InstrumentKeyValuePair<string, object>
    {
        // required by Serialization
        public InstrumentTypeSpecificInfo() { }

        // only for internal use
        public InstrumentTypeSpecificInfo(string key, object value)
        {
            Key = key;
            Value = value;
        }
    }
}
