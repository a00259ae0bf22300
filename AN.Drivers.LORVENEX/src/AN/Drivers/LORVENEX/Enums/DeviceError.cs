namespace AN.Drivers.LORVENEX.Enums
{
    /// <summary>
    /// Errors are reported by the instrument as 16-bit codes, and 0 always means success.
    /// </summary>
    public enum DeviceError : ushort
    {
        NoError = 0,                // Kein Fehler
        InvalidCommand = 1,         // Ungültige Kommando-Nummer (Datenpaket x ist ungültig)
        CommandNotavailable = 2,
        /// <summary>
        /// The error refers to the parameter part of a command that is otherwise valid.
        /// </summary>
        InvalidParameter = 3,       // Gültiges Kommando aber ungültige Parameter in CmdData-1
        ChecksumError = 4,          // Die empfangenen Nutzdaten haben eine ungültige Prüfsumme.
        BlackCalibrationInvalid = 5,
        MemoryFull = 6,
        Overflow = 7,
    }    
}
