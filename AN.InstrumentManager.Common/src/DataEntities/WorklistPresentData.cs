/*
 * JSON payload listing drivers and stating whether any worklist is present.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace AN.InstrumentManager.Common.DataEntities
{
    public class WorklistPresentData
    {
        /// <summary>
        /// Computed and getter-only: true only when Drivers is non-null and has at least one entry.
        /// </summary>
        [JsonProperty(PropertyName = "worklistPresent")]
        public bool WorklistPresent
        {
            get { return Drivers != null && Drivers.Any(); }
        }

        [JsonProperty(PropertyName = "drivers")]
        public List<Driver> Drivers { get; set; }
    }
}
