using System.Collections.Generic;

namespace AN.Serialization.Instruments
{
  public class MicroGlossManualEntry : MeasurementBase
  {
    public MicroGlossManualEntry() : base("1.0", InstrumentType.MicroGlossManualEntry, null) { }

    public MicroGlossManualEntry(List<GlossInfo> gloss) : this()
    {
      Gloss = gloss;
    }

    /// <summary>
    /// Builds a list holding one reading, for a single angle entered by hand.
    /// </summary>
    public MicroGlossManualEntry(int angle, double gloss) : this()
    {
      Gloss = new List<GlossInfo>
      {
        new GlossInfo(angle, gloss),
      };
    }
  }
}
