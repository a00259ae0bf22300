/*
 * Creates a DC500 measurement with version "1.0" and hands the specular component setting to the
 * shared base. The parameterless constructor defaults that setting to Included.
 */
using AN.Serialization.Instruments.Enums;

namespace AN.Serialization.Instruments.Selvera
{
    public class SelveRa500Measurement : SelveRaMeasurementBase
    {
        public SelveRa500Measurement() : base("1.0", InstrumentType.DC500, Enums.SpecularComponentSetting.Included) { }

        public SelveRa500Measurement(SpecularComponentSetting specularComponentSetting) : base("1.0", InstrumentType.DC500, specularComponentSetting) { }
    }
}
