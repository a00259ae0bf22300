/*
 * Three image choices, valued 0 to 2 by position.
 */
namespace AN.Drivers.Variable.Enums
{
    internal enum DownloadIdImage
    {
        Lab20Degrees,
        Field45Degrees,
        Diffused
    }
}
