/*
 * Event data carrying which ScaleButton a scale reported as pressed, raised through
 * IScalePlugin.ButtonPressed.
 */
using AN.MM.Scale.Shared.Model;

namespace AN.MM.Scale.Shared.EventArgs
{
    public class ButtonPressedEventArgs : System.EventArgs
    {
        public readonly ScaleButton PressedButton;

        public ButtonPressedEventArgs(ScaleButton pressedButton)
        {
            PressedButton = pressedButton;
        }
    }
}
