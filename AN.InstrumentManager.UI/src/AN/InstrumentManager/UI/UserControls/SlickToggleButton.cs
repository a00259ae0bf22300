/*
 * Extends ToggleButton with three string properties for the corner radius and the highlight and
 * pressed backgrounds; as plain CLR properties they raise no change notifications.
 */
using AN.InstrumentManager.UI.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace AN.InstrumentManager.UI.UserControls
{
    public class SlickToggleButton : ToggleButton
    {
        public String CornerRadius { get; set; }
        public String HighlightBackground { get; set; }
        public String PressedBackground { get; set; }
    }
}
