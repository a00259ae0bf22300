namespace AN.Drivers.LORVENEX
{
    /// <summary>
    /// Values the command classes share.
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// Number of tries a command makes before its error is reported (the 50 the other commands pass).
        /// </summary>
        public const int DEFAULT_NUMBER_OF_RETRIES = 50;
    }
}
