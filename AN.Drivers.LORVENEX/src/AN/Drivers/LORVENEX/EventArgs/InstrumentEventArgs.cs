namespace AN.Drivers.LORVENEX.EventArgs
{
    /// <summary>
    /// Base class for <see cref="System.EventArgs"/>.
    /// </summary>
    public class InstrumentEventArgs : System.EventArgs
    {
        /// <summary>
        /// Connection can be reassigned later from inside this assembly or from derived classes.
        /// </summary>
        public InstrumentEventArgs(BYKConnection connection)
        {
            Connection = connection;
        }

        /// <summary>
        /// Gets the instrument.
        /// </summary>
        public BYKConnection Connection { get; protected internal set; }
    }
}
