/*
 * Kinds of command a ScaleCommand carries: tare, set weight, disconnect.
 */
namespace AN.MM.Scale.Shared.Model
{
    public enum CommandType
    {
        Tare,
        SetWeight,
        Disconnect
    }
}
