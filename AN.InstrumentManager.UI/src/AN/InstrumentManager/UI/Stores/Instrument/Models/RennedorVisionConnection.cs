/*
 * Pairs a connection Guid with a TCP address string.
 */
using System;

namespace AN.InstrumentManager.UI.Stores.Instrument.Models
{
    public struct RennedorVisionConnection
    {
        public Guid Id;
        public string TcpAddress;
    }
}
