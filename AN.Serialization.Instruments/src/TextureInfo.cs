namespace AN.Serialization.Instruments
{
  public class TextureInfo : InstrumentKeyValuePair<string, object>
  {
    public TextureInfo() { }

    /// <summary>
    /// Unlike tags, a null key is stored as given.
    /// </summary>
    public TextureInfo(string key, object value)
    {
      Key = key;
      Value = value;
    }
  }
}
