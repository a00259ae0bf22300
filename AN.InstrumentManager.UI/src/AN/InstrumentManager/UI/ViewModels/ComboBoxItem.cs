/*
 * Pairs display text with an arbitrary value; ToString returns the text for controls that show
 * items through it.
 */
namespace AN.InstrumentManager.UI.ViewModels
{
    public class ComboBoxItem
    {
        public string Text { get; set; }

        public object Value { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
