/*
 * Event data carrying the connection an instrument event refers to. The setter stays writable
 * within this assembly and in derived types.
 */
using System;
using AN.Drivers.Variable.Info;

namespace AN.Drivers.Variable.EventArgs
{
    public class InstrumentEventArgs : System.EventArgs
    {
        public IVariableConnection Connection { get; protected internal set; }

        public InstrumentEventArgs(IVariableConnection connection)
        {
            this.Connection = connection;
        }
    }
}
