/*
 * Selvera measurement for instrument type DF110 at version "1.0", with the specular component
 * setting defaulting to Included.
 */
using AN.Serialization.Instruments.Enums;

namespace AN.Serialization.Instruments.Selvera
{
    public class DF110Measurement : SelveRaMeasurementBase
    {
        // specular component included by default
        public DF110Measurement()
            : base("1.0", InstrumentType.DF110, Enums.SpecularComponentSetting.Included) { }

        /// <summary>
        /// Passing Both means serialization needs at least two reflections.
        /// </summary>
        public DF110Measurement(SpecularComponentSetting specularComponentSetting)
            : base("1.0", InstrumentType.DF110, specularComponentSetting) { }
    }
}
