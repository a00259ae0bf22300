namespace AN.Drivers.LORVENEX.EventArgs
{
    /// <summary>
    /// <see cref="System.EventArgs"/> used when syncing.
    /// </summary>
    public class SynchronizeEventArgs : InstrumentEventArgs
    {
        /// <summary>
        /// Adds no data beyond the connection; the event type alone tells listeners that a
        /// synchronization is taking place.
        /// </summary>
        public SynchronizeEventArgs(BYKConnection connection) : base(connection)
        {
        }
    }
}
