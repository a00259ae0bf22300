/*
 * A data holder carrying only a Type string for an instrument header.
 */
using System.Windows;

namespace AN.InstrumentManager.UI.ViewModels
{
    public class InstrumentHeaderItem
    {
        public string Type { get; set; }
    }
}
