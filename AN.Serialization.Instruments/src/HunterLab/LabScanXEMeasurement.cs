/*
 * Holds a LabScan XE measurement's aperture, UV filter and specular component settings. Each
 * setting is kept both in a private nullable field and as a text entry under its own key in the
 * inherited Instrument store. A setter updates the field first and then writes the value's text
 * under the key. A getter reads the key back and, when the read succeeds, refreshes the field from
 * it. As a result, a value found in the store wins over the cached field.
 */
using AN.Serialization.Instruments.Enums;
using AN.Serialization.Measurement;

namespace AN.Serialization.Instruments.HunterLab
{
    public class LabScanXEMeasurement : MeasurementBase
    {
        private ApertureSetting? _apertureSetting;
        private UVFilterSetting? _uvFilterSetting;
        /// <summary>
        /// Unlike the other two settings, this one starts as Excluded rather than null. The getter
        /// returns Excluded until a value is set or a value is read back under the
        /// SpecularComponent key.
        /// </summary>
        private SpecularComponentSetting? _specularComponentSetting = Enums.SpecularComponentSetting.Excluded;

        public LabScanXEMeasurement() : base("1.0", InstrumentType.LabScanXE, null) { }

        public override MeasurementData GetMeasurementData()
        {
            return base.GetMeasurementData();
        }

        public ApertureSetting? ApertureSetting
        {
            get
            {
                ApertureSetting aperture;
                // If TryGet does not succeed, the field keeps its previous value. That value is
                // null unless the setter has run or an earlier read has filled it.
                if (Instrument.TryGet(GlobalConstants.Aperture, out aperture)) _apertureSetting = aperture;
                return _apertureSetting;
            }
            set
            {
                _apertureSetting = value;
                Instrument.Add(GlobalConstants.Aperture, $"{_apertureSetting}");
            }
        }

        public UVFilterSetting? UVFilterSetting
        {
            get
            {
                UVFilterSetting newUvFilterSetting;
                if (Instrument.TryGet(GlobalConstants.UVFilter, out newUvFilterSetting)) _uvFilterSetting = newUvFilterSetting;
                return _uvFilterSetting;
            }
            set
            {
                _uvFilterSetting = value;
                Instrument.Add(GlobalConstants.UVFilter, $"{_uvFilterSetting}");
            }
        }

        public SpecularComponentSetting? SpecularComponentSetting
        {
            get
            {
                SpecularComponentSetting newSpecularComponentSetting;
                if (Instrument.TryGet(GlobalConstants.SpecularComponent, out newSpecularComponentSetting)) _specularComponentSetting = newSpecularComponentSetting;
                return _specularComponentSetting;
            }
            set
            {
                _specularComponentSetting = value;
                Instrument.Add(GlobalConstants.SpecularComponent, $"{_specularComponentSetting}");
            }
        }
    }
}
