/*
 * Camera exposure choices; Short and Long hold large literal values, unlike the small Fixed and
 * Limited codes.
 */
namespace AN.Drivers.LORVENEX.Enums
{
    public enum CameraExposure : int 
    {
        //----keine evtl.letzte Werte verwenden------
        Fixed = 0, 
        Limited = 1,                
        Short = 504,                
        Long = 4599,                            
    }
}
