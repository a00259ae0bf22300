namespace AN.Serialization.Instruments
{
    /// <summary>
    /// Key and value pair with string keys and untyped values, shaped like the other instrument key
    /// and value types.
    /// </summary>
    public class ColorInfo : InstrumentKeyValuePair<string, object>
    {
        // required by Serialization
        public ColorInfo() { }

        // only for internal use
        public ColorInfo(string key, object value)
        {
            Key = key;
            Value = value;
        }
    }
}
