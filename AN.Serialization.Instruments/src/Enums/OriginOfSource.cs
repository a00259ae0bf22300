/*
 * Tells whether a value was Measured (zero, the default) or Predicted.
 */
namespace AN.Serialization.Instruments.Enums
{
    public enum OriginOfSource
    {
        Measured,
        Predicted
    }
}
