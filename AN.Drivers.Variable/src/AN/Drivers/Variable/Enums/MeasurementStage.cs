/*
 * Stages are numbered from 1 and match the raw Stage value in measurement replies.
 */
namespace AN.Drivers.Variable.Enums
{
    internal enum MeasurementStage
    {
        SpectralCapture = 1,
        ImageCapture = 2,
        ImageProcessingAndFiltering = 3,
        Misc = 4
    }
}
