using System;

namespace AN.Serialization.Instruments.Enums
{
    /// <summary>
    /// Enum representing surface texture of a measured inspected object.
    /// </summary>
    public enum SurfaceTexture
    {
        /// <summary>
        /// The getter falls back to this value when no value is stored.
        /// </summary>
        Unknown,
        Smooth,
        Coarse, // also referred to as maintained wrinkle
        Fine,
        Wrinkle
    }
}
