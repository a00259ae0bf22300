/*
 * Replaces the connection with this Id with a new address and name; the reducer ignores it when
 * TcpAddress is null.
 */
using System;

namespace AN.InstrumentManager.UI.Stores.Instrument.Actions
{
    public class EditRennedorConnectionAction
    {
        public readonly Guid Id;
        public readonly string Name;
        public readonly string TcpAddress;

        public EditRennedorConnectionAction(Guid id, string name, string tcpAddress)
        {
            this.Id = id;
            this.Name = name;
            this.TcpAddress = tcpAddress;
        }
    }
}
