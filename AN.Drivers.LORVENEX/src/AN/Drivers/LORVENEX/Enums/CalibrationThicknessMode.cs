namespace AN.Drivers.LORVENEX.Enums
{
    /// <summary>
    /// The values start at 1, not 0, so default(CalibrationThicknessMode) is not a valid mode.
    /// </summary>
    public enum CalibrationThicknessMode : int
    {
        Zero = 1, //Auf Grundwerkstoff kalibrieren
        Air = 2,  //In Luft kalibrieren
    };
}
