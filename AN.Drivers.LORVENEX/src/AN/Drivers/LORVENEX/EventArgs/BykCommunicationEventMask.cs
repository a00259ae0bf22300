/*
 * Bit flags for communication events, so they can be combined; for example, 1|4 = 5 means attached
 * plus message received.
 */
using System;

namespace AN.Drivers.LORVENEX.EventArgs
{
    [Flags]
    public enum BykCommunicationEventMask
    {
        Noevent = 0,
        InstrumentAttached = 1,
        InstrumentDetached = 2,
        EventMessageReceived = 4,        
    };
}
