/*
 * Selvera measurement base that keeps the aperture, UV filter and specular component settings in
 * the Instrument store and manages reflections tagged by specular component setting. Each setting
 * property reads from Instrument first and falls back to its backing field, and each setter writes
 * to both. AddOrUpdateReflection and GetReflection store and find one reflection per single
 * setting through its tag. GetMeasurementData checks the setting against the reflections, tags the
 * first untagged reflection with it, then hands off to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using JetBrains.Annotations;
using AN.Serialization.Instruments.Enums;
using AN.Serialization.Measurement;

namespace AN.Serialization.Instruments.Selvera
{
    public abstract class SelveRaMeasurementBase : MeasurementBase
    {
        //****************************************************************

        #region Constructor
        protected SelveRaMeasurementBase(string version,
            InstrumentType instrumentType,
            SpecularComponentSetting? setting)
            : base(version, instrumentType, null)
        {
            // Goes through the property setter, so the setting is written to Instrument as well; a
            // null setting is stored too and makes GetMeasurementData throw later.
            SpecularComponentSetting = setting;
        }
        #endregion Constructor

        //**********************************************************

        #region Overridden methods
        public override MeasurementData GetMeasurementData()
        {
            if (SpecularComponentSetting == null)
            {
                throw new SerializationException("Specular Component Setting not specified!");
            }

            // Both stands for two components, so fewer than two reflections, or none at all, is
            // rejected.
            if (SpecularComponentSetting == Enums.SpecularComponentSetting.Both)
            {
                if (Reflections == null || Reflections.Count < 2)
                {
                    throw new SerializationException(
                        "Specular Component Setting is both, but incorrect number of reflections!");
                }
            }

            if (Reflections != null && Reflections.Count > 0)
            {
                // Only the first untagged reflection gets tagged, e.g. under Included it becomes
                // "Included"; reflections that already have a tag keep it.
                var reflection = Reflections.FirstOrDefault(r => r.Tag == null);
                if (reflection != null)
                {
                    reflection.Tag = String.Format("{0}", SpecularComponentSetting);
                }
            }

            return base.GetMeasurementData();
        }
        #endregion Overridden methods

        //*************************************************************

        #region Properties
        [CanBeNull]
        public ApertureSetting? ApertureSetting
        {
            get
            {
                ApertureSetting result;
                // A value found in Instrument wins and is cached in the backing field; otherwise
                // the last value set through the property is returned.
                if (Instrument.TryGet(GlobalConstants.Aperture, out result))
                {
                    _apertureSetting = result;
                }
                return _apertureSetting;
            }
            set
            {
                _apertureSetting = value;
                // Stored as the enum name text, e.g. the member's name, under the aperture key.
                Instrument.Add(GlobalConstants.Aperture, String.Format("{0}", _apertureSetting));
            }
        }

        [CanBeNull]
        public UVFilterSetting? UVFilterSetting
        {
            get
            {
                // Same read-through pattern as ApertureSetting: Instrument first, then the cached
                // field.
                UVFilterSetting result;
                if (Instrument.TryGet(GlobalConstants.UVFilter, out result))
                {
                    _uvFilterSetting = result;
                }
                return _uvFilterSetting;
            }
            set
            {
                _uvFilterSetting = value;
                Instrument.Add(GlobalConstants.UVFilter, String.Format("{0}", _uvFilterSetting));
            }
        }

        [CanBeNull]
        public SpecularComponentSetting? SpecularComponentSetting
        {
            get
            {
                SpecularComponentSetting result;
                // GetMeasurementData depends on this getter, so a value in Instrument overrides
                // what the constructor set.
                if (Instrument.TryGet(GlobalConstants.SpecularComponent, out result))
                {
                    _specularComponentSetting = result;
                }
                return _specularComponentSetting;
            }
            set
            {
                _specularComponentSetting = value;
                Instrument.Add(GlobalConstants.SpecularComponent,
                    String.Format("{0}", _specularComponentSetting));
            }
        }
        #endregion Properties

        //********************************************************************

        #region Public methods
        public void AddOrUpdateReflection([NotNull] ReflectionInfo reflection,
            SpecularComponentSetting specularComponentSetting)
        {
            // Both is not a single component, so it cannot tag one reflection.
            if (specularComponentSetting == Enums.SpecularComponentSetting.Both)
            {
                throw new ArgumentException("specularComponentSetting");
            }
            var reflections = new List<ReflectionInfo>();
            // Builds a new list instead of editing in place; reflections with other tags or no tag
            // keep their order, and only those tagged with this setting are dropped.
            foreach (var r in Reflections ?? new List<ReflectionInfo>())
            {
                if (!r.IsTaggedAs(specularComponentSetting))
                {
                    reflections.Add(r);
                }
            }

            // The new reflection goes last, and its tag is what lets GetReflection find it again.
            reflections.Add(new ReflectionInfo(reflection)
            {
                Tag = String.Format("{0}", specularComponentSetting)
            });

            Reflections = reflections;
        }

        public ReflectionInfo GetReflection(SpecularComponentSetting specularComponentSetting)
        {
            if (specularComponentSetting == Enums.SpecularComponentSetting.Both)
            {
                throw new ArgumentException("specularComponentSetting");
            }
            // No reflections gives null, as does finding no match below.
            if (Reflections == null || Reflections.Count == 0)
            {
                return null;
            }

            var result = Reflections.FirstOrDefault(r => r.IsTaggedAs(specularComponentSetting));
            // Only Included falls back to an untagged reflection; any other setting without a
            // tagged match returns null.
            if (result == null && specularComponentSetting == Enums.SpecularComponentSetting.Included)
            {
                // instruments that do not support SCE report without tag
                result = Reflections.FirstOrDefault(r => r.Tag == null);
            }

            return result;
        }
        #endregion Public methods

        //******************************************************************

        #region Private fields
        private ApertureSetting? _apertureSetting;
        private UVFilterSetting? _uvFilterSetting;
        /// <summary>
        /// The getters overwrite this field whenever Instrument holds a value, so it only matters
        /// when Instrument has none.
        /// </summary>
        private SpecularComponentSetting? _specularComponentSetting;
        #endregion Private fields
    }
}
