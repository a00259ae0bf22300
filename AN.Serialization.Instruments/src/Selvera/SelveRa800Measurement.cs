/*
 * Creates a DC800 measurement with version "1.0" and hands the specular component setting to the
 * shared base. The parameterless constructor defaults that setting to Included.
 */
using AN.Serialization.Instruments.Enums;

namespace AN.Serialization.Instruments.Selvera
{
    public class SelveRa800Measurement : SelveRaMeasurementBase
    {
        public SelveRa800Measurement() : base("1.0", InstrumentType.DC800, Enums.SpecularComponentSetting.Included) { }

        public SelveRa800Measurement(SpecularComponentSetting specularComponentSetting) : base("1.0", InstrumentType.DC800, specularComponentSetting) { }
    }
}
