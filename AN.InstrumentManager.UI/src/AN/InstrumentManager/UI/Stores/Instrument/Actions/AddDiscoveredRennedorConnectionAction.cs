/*
 * Carries a discovered instrument's name and serial number; the reducer adds it as a named scale
 * with a null Id.
 */
namespace AN.InstrumentManager.UI.Stores.Instrument.Actions
{
    public class AddDiscoveredRennedorConnectionAction
    {
        public readonly string Name;
        public readonly string SerialNumber;

        public AddDiscoveredRennedorConnectionAction(string name, string serialNumber)
        {
            this.Name = name;
            this.SerialNumber = serialNumber;
        }
    }
}
