/*
 * Renames the named scale that has SerialNumber; the reducer does nothing if no named scale has
 * that serial.
 */
namespace AN.InstrumentManager.UI.Stores.Instrument.Actions
{
    public class RenameRennedorConnectionAction
    {
        public string SerialNumber { get; set; }
        public string NewName { get; set; }
        public RenameRennedorConnectionAction(string serialNumber, string newName)
        {
            SerialNumber = serialNumber;
            NewName = newName;
        }
    }
}
