/*
 * Selvera measurement reporting instrument type DC600 at version "1.0", with the specular
 * component setting defaulting to Included.
 */
using AN.Serialization.Instruments.Enums;

namespace AN.Serialization.Instruments.Selvera
{
    public class SF600Measurement : SelveRaMeasurementBase
    {
        // specular component included by default
        public SF600Measurement()
            : base("1.0", InstrumentType.DC600, Enums.SpecularComponentSetting.Included) { }

        /// <summary>
        /// Passing Both means serialization needs at least two reflections.
        /// </summary>
        public SF600Measurement(SpecularComponentSetting specularComponentSetting)
            : base("1.0", InstrumentType.DC600, specularComponentSetting) { }
    }
}
