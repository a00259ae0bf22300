using System;

namespace AN.Serialization.Instruments.Enums
{
    /// <summary>
    /// Enum representing measurement method of spectro2profiler.
    /// </summary>
    public enum MeasureMethod
    {
        /// <summary>
        /// Any member other than Fine or Indicatrix selects the Leather reflectivity contrast key.
        /// </summary>
        Default,
        Leather,
        /// <summary>
        /// The getter falls back to this method when no value is stored.
        /// </summary>
        Fine, // finely textured surfaces, for example pearlescent coatings
        CoarsePaint, // Unidirectionally coarse surfaces (for example wood grain or leather)
        Indicatrix, // Metallic paint and gonioapparant pigments (e.g., HALO and interference pigments)
        Reflectivity
    }
}
