/*
 * Represents a Spectro2Guide D8 reading, adding a specular component setting and per-setting
 * reflection data to the common Spectro2Guide values. The setting is stored as text in the
 * instrument entries and parsed back on read. Reflections share one list and are told apart by
 * tag: AddOrUpdateReflection replaces the entry tagged with a given setting, and GetReflection
 * finds it again, falling back to an untagged entry for Included.
 */
using AN.Serialization.Instruments.Enums;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace AN.Serialization.Instruments.BYK
{
    [DataContract]
    public class Spectro2GuideD8Measurement : Spectro2GuideBaseMeasurement
    {
        public Spectro2GuideD8Measurement()
            : base(null, InstrumentType.Spectro2GuideD8)
        {
        }

        public Spectro2GuideD8Measurement(int visualCoarseness, SpecularComponentSetting? setting)
            : base(null, InstrumentType.Spectro2GuideD8, visualCoarseness)
        {
            SpecularComponentSetting = setting;
        }

        public Spectro2GuideD8Measurement(int visualCoarseness, SpecularComponentSetting? setting,
            bool isFluorescent, float deltaFl, double lValue, double aValue, double bValue)
            : base(null, InstrumentType.Spectro2GuideD8, visualCoarseness, isFluorescent, deltaFl, lValue, aValue, bValue)
        {
            SpecularComponentSetting = setting;
        }

        public SpecularComponentSetting? SpecularComponentSetting
        {
            get
            {
                SpecularComponentSetting? specularComponentSetting = null;
                SpecularComponentSetting specularValue;
                // Returns null when TryGet fails, so callers can tell an unset setting from a
                // stored one.
                if (Instrument.TryGet(GlobalConstants.SpecularComponent, out specularValue))
                {
                    specularComponentSetting = specularValue;
                }
                return specularComponentSetting;
            }
            set
            {
                // Stored as the enum's text form, which is what the getter parses back.
                Instrument.Add(GlobalConstants.SpecularComponent, string.Format("{0}", value));
            }
        }
        public void AddOrUpdateReflection(ReflectionInfo reflection, SpecularComponentSetting specularComponentSetting)
        {
            // Both is rejected because each stored reflection is tagged with exactly one setting.
            if (specularComponentSetting == Enums.SpecularComponentSetting.Both)
            {
                throw new System.ArgumentException("specularComponentSetting");
            }
            var updatedReflections = new List<ReflectionInfo>();
            // Rebuilds the list without any entry already tagged with this setting, so at most one
            // reflection for it remains; a null list is treated as empty.
            foreach (var current in Reflections ?? new List<ReflectionInfo>())
            {
                if (!current.IsTaggedAs(specularComponentSetting))
                {
                    updatedReflections.Add(current);
                }
            }
            // A new ReflectionInfo built from the passed one is tagged with the setting name and
            // appended, so the updated entry always ends up last in the list.
            updatedReflections.Add(new ReflectionInfo(reflection)
            {
                Tag = string.Format("{0}", specularComponentSetting)
            });
            // Assigns a new list rather than changing the old one in place.
            Reflections = updatedReflections;

        }

        public ReflectionInfo GetReflection(SpecularComponentSetting specularComponentSetting)
        {
            if (specularComponentSetting == Enums.SpecularComponentSetting.Both)
            {
                // Mirrors AddOrUpdateReflection, which never stores a reflection under Both.
                throw new System.ArgumentException("specularComponentSetting");
            }
            if (Reflections == null || Reflections.Count == 0)
            {
                return null;
            }

            // A tag counts as a match when its text equals the setting name, or when it is an int
            // or long equal to the enum value.
            var reflection = Reflections.FirstOrDefault(r => r.IsTaggedAs(specularComponentSetting));

            // An untagged reflection is taken as the Included one, but only when no entry carries
            // the Included tag explicitly; for Excluded there is no fallback and null is returned.
            if (reflection == null && specularComponentSetting == Enums.SpecularComponentSetting.Included)
            {
                reflection = Reflections.FirstOrDefault(r => r.Tag == null);
            }


            return reflection;
        }
    }
}
