using System.Diagnostics;

namespace AN.Serialization.Instruments
{
  /// <summary>
  /// Shows the description and value in the debugger without expanding the object.
  /// </summary>
  [DebuggerDisplay("{DebuggerDisplay,nq}")]
  public class RadarInfo
  {
    public RadarInfo() { }

    public string Description { get; set; }
    public double Value { get; set; }

    public RadarInfo(string description, double value)
    {
      Description = description;
      Value = value;
    }

    private string DebuggerDisplay => $"{{[{Description}, {Value}]}}";
  }
}
