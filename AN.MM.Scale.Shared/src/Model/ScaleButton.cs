/*
 * Buttons a scale can report, pinned to fixed numeric values.
 */
namespace AN.MM.Scale.Shared.Model
{
    public enum ScaleButton
    {
        Confirm = 0,
        Escape = 1,
        Next = 2,
        Previous = 3,
        Tare = 4,
        Hold = 5,
    }
}
