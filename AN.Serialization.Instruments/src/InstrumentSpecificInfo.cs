namespace AN.Serialization.Instruments
{
    /// <summary>
    /// Extra value of one instrument, with InstrumentInfo giving it case-insensitive key handling.
    /// </summary>
    public class InstrumentSpecificInfo : InstrumentKeyValuePair<string, object>
    {
        // required by Serialization
        public InstrumentSpecificInfo() { }

        // only for internal use
        public InstrumentSpecificInfo(string key, object value)
        {
            Key = key;
            Value = value;
        }
    }
}
