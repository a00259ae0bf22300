/*
 * Requests a named TCP connection; the two-argument constructor mints a new Guid, which the
 * reducer gives to both the connection and its matching named scale.
 */
using System;

namespace AN.InstrumentManager.UI.Stores.Instrument.Actions
{
    public class AddRennedorConnectionAction
    {
        public readonly Guid Id;
        public readonly string Name;
        public readonly string TcpAddress;

        public AddRennedorConnectionAction(string name, string tcpAddress)
            : this(Guid.NewGuid(), name, tcpAddress) { }

        public AddRennedorConnectionAction(Guid id, string name, string tcpAddress)
        {
            this.Id = id;
            this.Name = name;
            this.TcpAddress = tcpAddress;
        }
    }
}
