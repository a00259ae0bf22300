/*
 * Event data naming an instrument and whether it is now connected; both are set once in the
 * constructor and are get-only afterwards.
 */
using AN.InstrumentManager.Common.Contracts;

namespace AN.InstrumentManager.Common.EventArgs
{
    public class ConnectionChangedEventArgs
    {
        public IInstrument Instrument { get; }

        public bool Connected { get; }

        public ConnectionChangedEventArgs(IInstrument instrument, bool connected)
        {
            Instrument = instrument;
            Connected = connected;
        }
    }
}
