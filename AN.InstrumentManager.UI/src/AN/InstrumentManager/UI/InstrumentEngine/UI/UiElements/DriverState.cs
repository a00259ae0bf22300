namespace AN.InstrumentManager.UI.InstrumentEngine.UI.UiElements
{
    /// <summary>
    /// Listing priority of a driver without a provider of its own: after the scales (100), the
    /// Vision scale (90) and the AMV (50).
    /// </summary>
    public static class DriverState
    {
        public const int Connected = 10;
    }
}
