/*
 * Four int-backed modes for exposure time control, numbered zero to three.
 */
namespace AN.Drivers.LORVENEX.Enums
{
    public enum ExposureTimeControl : int
    {
        CentreOfGravity = 0, 
        Maximum = 1,
        Automatic = 2,
        Manual = 3
    }
}
