/*
 * Lab and field variants of four calibration tiles, valued 0 to 7 in this order.
 */
namespace AN.Drivers.Variable.Enums
{
    public enum DownloadCalibrationType
    {
        LabWhite,
        LabGreen,
        LabTexture,
        LabBlack,
        FieldWhite,
        FieldGreen,
        FieldTexture,
        FieldBlack
    }
}
