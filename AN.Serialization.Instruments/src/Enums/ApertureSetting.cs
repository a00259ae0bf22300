namespace AN.Serialization.Instruments.Enums
{
    public enum ApertureSetting
    {
        /// <summary>
        /// Named aperture sizes stored with a measurement.
        /// </summary>
        USAV,
        SAV,
        LAV,
        XLAV,
        MAV,
        XUSAV, // Experimental User Small Area View
        /// <summary>
        /// Aperture not fixed to one named size.
        /// </summary>
        Variable,
        Unknown
    }
}
