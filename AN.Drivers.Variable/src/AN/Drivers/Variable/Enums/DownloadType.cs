/*
 * Kinds of data to download, valued 0 to 3 by position.
 */
namespace AN.Drivers.Variable.Enums
{
    internal enum DownloadType
    {
        Measurement,
        WorklistItem,
        Calibration,
        CameraImage
    }
}
