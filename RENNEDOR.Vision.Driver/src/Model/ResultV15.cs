/*
 * The result shape that GetAllJobResults tries first, a plain JSON array. It maps ScaleSn,
 * TotalWeighed and Recalc onto the base properties that callers read.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using RENNEDOR.Vision.Driver.Constants;

namespace RENNEDOR.Vision.Driver.Model
{
    public class ResultV15 : Result
    {
        #region "Constructors/Destructor"

        public ResultV15()
        {
            Components = new List<ResultComponent>();
        }

        #endregion

        #region "Properties"

        public string ScaleSn { get; set; }

        public string VersionWebServ { get; set; }

        public string Code { get; set; }

        public double TotalWeighed { get; set; }

        public int Recalc { get; set; }

        #endregion

        #region "Override properties"

        public override int Recalculations
        {
            // Reads come from the "Recalc" field of this format.
            get => Recalc;
            set => base.Recalculations = Recalc;
        }

        public override double Total
        {
            // Reads return TotalWeighed. GetAllJobResults first turns a "-" value into 0.
            get => TotalWeighed;
            // Assigning Total stores the value in TotalWeighed, which reads return. The zero-total
            // fill in GetAllJobResults therefore applies to these results.
            set => base.Total = TotalWeighed = value;
        }

        public override string ScaleSerial
        {
            // Reads come from ScaleSn.
            get => ScaleSn;
            set => base.ScaleSerial = ScaleSn;
        }

        #endregion
    }
}
