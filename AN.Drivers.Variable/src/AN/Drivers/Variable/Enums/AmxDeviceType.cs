namespace AN.Drivers.Variable.Enums
{
    /// <summary>
    /// Product variant the instrument is set to; the catalog number ranges of the model reply
    /// (Pro 150-199, Lite 200-249) name the same variants.
    /// </summary>
    public enum AmxDeviceType
    {
        Amx,
        AmxPro,
        AmxLite
    }
}
