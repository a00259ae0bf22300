/*
 * Creates a DC1000 measurement with version "1.0" and hands the specular component setting to the
 * shared base. The parameterless constructor defaults that setting to Included.
 */
using AN.Serialization.Instruments.Enums;

namespace AN.Serialization.Instruments.Selvera
{
    public class SelveRa1000Measurement : SelveRaMeasurementBase
    {
        public SelveRa1000Measurement() : base("1.0", InstrumentType.DC1000, Enums.SpecularComponentSetting.Included) { }

        public SelveRa1000Measurement(SpecularComponentSetting specularComponentSetting) : base("1.0", InstrumentType.DC1000, specularComponentSetting) { }
    }
}
