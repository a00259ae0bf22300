/*
 * One weighing result as read from the Results endpoint. Total, Recalculations and ScaleSerial are
 * virtual so that ResultV15 can back them with the fields its format uses. Components start as an
 * empty list. GetAllJobResults sums their ActualWeigth values to fill in a Total of zero.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RENNEDOR.Vision.Driver.Constants;

namespace RENNEDOR.Vision.Driver.Model
{
    public class Result
    {
        #region "Constructors/Destructor"

        public Result()
        {
            Components = new List<ResultComponent>();
        }

        #endregion

        #region "Properties"
        public string Id { get; set; }

        public string ScaleModel { get; set; }

        public virtual string ScaleSerial { get; set; }

        public string DeviceId { get; set; }

        public DateTime Start { get; set; }

        /// <summary>
        /// May be replaced after reading by the sum of component weights when it comes back as 0.
        /// </summary>
        public virtual double Total { get; set; }

        [JsonProperty("Recalcs")]
        public virtual int Recalculations { get; set; }

        public int Ignores { get; set; }

        public int Interrupts { get; set; }

        public int Pauses { get; set; }

        [JsonProperty("Fact")]
        public double RecalculationFactor { get; set; }

        public int Status { get; set; }

        /// <summary>
        /// GetAllJobResults converts this to UTC only for results read in the list format.
        /// </summary>
        public DateTime Stop { get; set; }

        [JsonProperty("Comp")]
        public IList<ResultComponent> Components { get; set; }

        public string User { get; set; }

        public string Variant { get; set; }

        #endregion
    }
}
