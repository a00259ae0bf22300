/*
 * Data model for weighing results as read with Newtonsoft.Json: Result holds one job's identity,
 * timing, totals, event counters and component list, while ResultInfoGeneric<T> wraps a list of
 * results of any shape.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RENNEDOR.Vision.Driver.Model.Results
{
    public class Result
    {
        public Result()
        {
            // Starts empty so callers can add components without a null check.
            Components = new List<ResultComponent>();
        }

        public string Id { get; set; }

        public string ScaleModel { get; set; }

        public virtual string ScaleSerial { get; set; }

        public string DeviceId { get; set; }

        public System.DateTime Start { get; set; }

        public virtual double Total { get; set; }

        /// <summary>
        /// Maps the JSON key "Recalcs".
        /// </summary>
        [JsonProperty("Recalcs")]//V15 has "Recalc"
        public virtual int Recalculations { get; set; }

        public int Ignores { get; set; }

        public int Interrupts { get; set; }

        public int Pauses { get; set; }

        /// <summary>
        /// Maps the JSON key "Fact".
        /// </summary>
        [JsonProperty("Fact")]
        public double RecalculationFactor { get; set; }

        public int Status { get; set; }

        public System.DateTime Stop { get; set; }

        /// <summary>
        /// Maps the JSON key "Comp".
        /// </summary>
        [JsonProperty("Comp")]
        public IList<ResultComponent> Components { get; set; }

        public string User { get; set; }

        public string Variant { get; set; }            
    }

    /// <summary>
    /// Generic wrapper so one envelope type serves Result and its subclasses.
    /// </summary>
    [JsonObject(Title="Result")]
    public class ResultInfoGeneric<T>
    {
        public ResultInfoGeneric()
        {
           Results = new List<T>();
        }
        public IList<T> Results { get; set; }
    }
}
