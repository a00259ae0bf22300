/*
 * Creates a wet-variant DC800 measurement with version "1.0" and hands the specular component
 * setting to the shared base. The parameterless constructor defaults that setting to Included.
 */
using AN.Serialization.Instruments.Enums;

namespace AN.Serialization.Instruments.Selvera
{
    public class SelveRa800WetMeasurement : SelveRaMeasurementBase
    {
        public SelveRa800WetMeasurement() : base("1.0", InstrumentType.DC800Wet, Enums.SpecularComponentSetting.Included) { }

        public SelveRa800WetMeasurement(SpecularComponentSetting specularComponentSetting) : base("1.0", InstrumentType.DC800Wet, specularComponentSetting) { }
    }
}
