/*
 * Defines the Ci7800 measurement, version "1.0", whose specular component and aperture settings
 * live both in private fields and as formatted strings in Instrument. Each property getter prefers
 * a value that Instrument.TryGet can read back, and falls back to the cached field otherwise.
 * Reflections are told apart by a tag that holds the name of a specular component setting.
 * AddOrUpdateReflection and GetReflection write and read reflections by that tag.
 * GetMeasurementData checks the setting and tags an untagged reflection before handing off to the
 * base class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using AN.Serialization.Instruments.Enums;
using AN.Serialization.Measurement;
using Newtonsoft.Json;

namespace AN.Serialization.Instruments.XRite
{
    public class Ci7800Measurement : MeasurementBase
    {
        private ApertureSetting? _apertureSetting;
        private SpecularComponentSetting? _specularComponentSetting;

        public Ci7800Measurement()
            : base("1.0", InstrumentType.Ci7800)
        {
            // Assigning through the property, not the field, also writes Included into Instrument.
            SpecularComponentSetting = Enums.SpecularComponentSetting.Included;
        }

        public Ci7800Measurement(SpecularComponentSetting specularComponentSetting)
            : base("1.0", InstrumentType.Ci7800)
        {
            SpecularComponentSetting = specularComponentSetting;
        }

        // This needs to be guaranteed, so make a special function for it rather than
        // a base modifier which does the same, but with a different signature.
        public override MeasurementData GetMeasurementData()
        {
            // Validation runs before the base call, so no measurement data is produced without a
            // setting.
            if (!SpecularComponentSetting.HasValue)
            {
                throw new SerializationException("Specular Component Setting not specified!");
            }

            if (SpecularComponentSetting == Enums.SpecularComponentSetting.Both)
            {
                // Both needs two or more reflections; a null list or one reflection fails here.
                if (Reflections == null || Reflections.Count < 2)
                {
                    throw new SerializationException("Specular Component Setting is both, but incorrect number of reflections!");
                }
            }

            if (Reflections != null && Reflections.Count > 0)
            {
                // Only the first untagged reflection is tagged on each call, and it is changed in
                // place. Example: with Excluded and two untagged reflections, the first becomes
                // "Excluded" and the second stays null.
                ReflectionInfo reflection = Reflections.FirstOrDefault((r) => r.Tag == null);
                if (reflection != null)
                {
                    reflection.Tag = string.Format("{0}", SpecularComponentSetting);
                }
            }

            return base.GetMeasurementData();
        }

        public ApertureSetting? ApertureSetting
        {
            get
            {
                ApertureSetting aperture;
                // A value readable from Instrument overwrites the cached field; otherwise the last
                // assigned value is returned.
                if (Instrument.TryGet(GlobalConstants.Aperture, out aperture))
                {
                    _apertureSetting = aperture;
                };
                return _apertureSetting;
            }

            set
            {
                _apertureSetting = value;
                // The setting is stored as its enum name; a null setting formats as an empty
                // string.
                Instrument.Add(GlobalConstants.Aperture, string.Format("{0}", _apertureSetting));
            }
        }

        public SpecularComponentSetting? SpecularComponentSetting
        {
            get
            {
                SpecularComponentSetting specularComponent;
                if (Instrument.TryGet(GlobalConstants.SpecularComponent, out specularComponent))
                {
                    _specularComponentSetting = specularComponent;
                };
                return _specularComponentSetting;
            }

            set
            {
                _specularComponentSetting = value;
                Instrument.Add(GlobalConstants.SpecularComponent, string.Format("{0}", _specularComponentSetting));
            }
        }

        public void AddOrUpdateReflection(ReflectionInfo reflection, Enums.SpecularComponentSetting specularComponentSetting)
        {
            // Both is rejected because each stored reflection carries the tag of a single
            // component.
            if (specularComponentSetting == Enums.SpecularComponentSetting.Both)
            {
                throw new ArgumentException("specularComponentSetting");
            }

            // Rebuilds the list, keeping every reflection whose IsTaggedAs check fails for this
            // setting. Example: with [Included, Excluded], adding Excluded gives [Included, new
            // Excluded], so the replaced entry moves to the end.
            List<ReflectionInfo> newReflections = new List<ReflectionInfo>();
            foreach (var r in Reflections ?? new List<ReflectionInfo>())
            {
                if (!r.IsTaggedAs(specularComponentSetting))
                {
                    newReflections.Add(r);
                }
            }

            // The tag goes on a new ReflectionInfo built from the argument, not on the argument
            // itself.
            newReflections.Add(new ReflectionInfo(reflection)
            {
                Tag = string.Format("{0}", specularComponentSetting)
            });

            Reflections = newReflections;
        }

        // Reflections with a null tag are treated as Included.
        public ReflectionInfo GetReflection(Enums.SpecularComponentSetting specularComponentSetting)
        {
            if (specularComponentSetting == Enums.SpecularComponentSetting.Both)
            {
                throw new ArgumentException("specularComponentSetting");
            }

            // A null or empty list yields null rather than throwing.
            if (Reflections == null || Reflections.Count == 0)
            {
                return null;
            }

            ReflectionInfo reflection = Reflections.FirstOrDefault((r) => r.IsTaggedAs(specularComponentSetting));

            // Only Included falls back to an untagged reflection; Excluded returns null when no
            // reflection has its tag.
            if (reflection == null && specularComponentSetting == Enums.SpecularComponentSetting.Included)
            {
                reflection = Reflections.FirstOrDefault((r) => r.Tag == null);
            }

            return reflection;
        }
    }
}
