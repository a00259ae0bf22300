/*
 * Two ushort-backed choices for the ambient light limit: FACTORY or CCIC.
 */
namespace AN.Drivers.LORVENEX.Enums
{
    public enum AmbientLightLimit : ushort
    {
        FACTORY = 0,
        CCIC = 1,
    }
}
