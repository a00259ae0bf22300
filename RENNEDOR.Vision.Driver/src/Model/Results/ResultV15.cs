/*
 * Result for payloads using V15 field names, with the base serial, total and recalculation getters
 * reading ScaleSn, TotalWeighed and Recalc.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RENNEDOR.Vision.Driver.Model.Results
{
  public class ResultV15 : Result
  {
    public ResultV15()
    {
      Components = new List<ResultComponent>();
    }

    public string ScaleSn { get; set; }

    public string VersionWebServ { get; set; }

    public string Code { get; set; }

    public double TotalWeighed { get; set; }

    public int Recalc { get; set; }

    /// <summary>
    /// Reads come from Recalc: Recalc = 3 makes Recalculations return 3, whatever the base field
    /// holds.
    /// </summary>
    public override int Recalculations
    {
      get { return Recalc; }
      set { base.Recalculations = Recalc; }
    }

    public override double Total
    {
      get { return TotalWeighed; }
      set { base.Total = TotalWeighed; }
    }

    public override string ScaleSerial
    {
      get { return ScaleSn; }
      set { base.ScaleSerial = ScaleSn; }
    }
  }
}
