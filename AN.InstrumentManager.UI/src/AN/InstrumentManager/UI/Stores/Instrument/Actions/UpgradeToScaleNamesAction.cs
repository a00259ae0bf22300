/*
 * Marker action that seeds named scales from connections when none exist.
 */
namespace AN.InstrumentManager.UI.Stores.Instrument.Actions
{
    public class UpgradeToScaleNamesAction
    {
        public UpgradeToScaleNamesAction() { }
    }
}
