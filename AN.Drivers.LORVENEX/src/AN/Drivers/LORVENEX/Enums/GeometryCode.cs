/*
 * Six geometries coded zero to five; they key the spectra dictionaries in IBYKDriver.
 */
namespace AN.Drivers.LORVENEX.Enums
{   
    public enum GeometryCode : int
    {
        GeoMin15 = 0,
        GeoPlus15 = 1,
        Geo25 = 2,
        Geo45 = 3,
        Geo75 = 4,
        Geo110 = 5
    }
}
