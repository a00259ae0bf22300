namespace AN.Drivers.LORVENEX.EventArgs
{
    /// <summary>
    /// <see cref="System.EventArgs"/> used when <see cref="BYKConnection"/> status changes.
    /// </summary>
    public class ConnectionChangedEventArgs: InstrumentEventArgs
    {
        /// <summary>
        /// Connected is true when the instrument became connected and false when it disconnected.
        /// </summary>
        public ConnectionChangedEventArgs(BYKConnection connection, bool connected) : base(connection)
        {
            Connected = connected;
        }

        /// <summary>
        /// Gets if instrument is connected or not.
        /// </summary>
        public bool Connected { get; private set; }
    }
}
