/*
 * Pairs an appearance key with its numeric value; the parameterless constructor leaves both at
 * their defaults.
 */
using AN.Serialization.Instruments.Enums;

namespace AN.Serialization.Instruments.BYK
{
    public class AppearanceInfo : InstrumentKeyValuePair<AppearanceKey, double>
    {
        public AppearanceInfo()
        {
        }

        public AppearanceInfo(AppearanceKey key, double value)
        {
            Key = key;
            Value = value;
        }
    }
}
