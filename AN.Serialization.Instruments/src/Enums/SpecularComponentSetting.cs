/*
 * Specular component options; None is zero, so unset values read as None.
 */
namespace AN.Serialization.Instruments.Enums
{
    public enum SpecularComponentSetting
    {
        None,
        Included,
        Excluded,
        Both
    }
}
