namespace AN.Serialization.Instruments
{
  public class TagInfo : InstrumentKeyValuePair<string, object>
  {
    public TagInfo() { }

    public TagInfo(string key, object value)
    {
      // A null key becomes empty, so tags always carry a non-null key.
      Key = key ?? string.Empty;
      Value = value;
    }
  }
}
