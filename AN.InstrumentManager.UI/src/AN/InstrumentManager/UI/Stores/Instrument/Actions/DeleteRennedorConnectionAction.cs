/*
 * Identifies the connection, and the named scale sharing its Id, to remove.
 */
using System;

namespace AN.InstrumentManager.UI.Stores.Instrument.Actions
{
    public class DeleteRennedorConnectionAction
    {
        public readonly Guid Id;

        public DeleteRennedorConnectionAction(Guid id)
        {
            this.Id = id;
        }
    }
}
