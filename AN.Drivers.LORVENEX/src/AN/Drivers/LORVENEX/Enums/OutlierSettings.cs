/*
 * Ushort outlier choice, FACTORY or CCIC, that is passed to ConfigureOutlierSetting.
 */
namespace AN.Drivers.LORVENEX.Enums
{
    public enum OutlierSettings : ushort
    {
        FACTORY = 0,
        CCIC = 1,
    }
}
