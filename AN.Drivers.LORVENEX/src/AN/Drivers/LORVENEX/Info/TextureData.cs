/*
 * Carries texture results: an algorithm version string, a constants array and camera data keyed by
 * CameraGeometry.
 */
using System.Collections.Generic;
using AN.Drivers.LORVENEX.Enums;
#pragma warning disable 1591

namespace AN.Drivers.LORVENEX.Info
{
    public sealed class TextureData
    {
        public string TextureAlgorithmVersion { get; set; }
        public double[] TextureConstants { get; set; }
        /// <summary>
        /// Not initialized here, so it stays null until a caller assigns a dictionary.
        /// </summary>
        public Dictionary<CameraGeometry, TextureCameraData> TextureCameraData { get; set; }
    }

    /// <summary>
    /// Per-geometry camera data: a dark value, an exposure, a histogram with its min and max, and
    /// raw and corrected arrays.
    /// </summary>
    public class TextureCameraData
    {
        public double DarkValue { get; set; }
        public int CameraExposure { get; set; }
        public double[] Histogram { get; set; }
        public int HistogramMin { get; set; }
        public int HistogramMax { get; set; }
        public double[] ViupCorrected { get; set; }
        public double[] ViupRaw { get; set; }
    }
}
