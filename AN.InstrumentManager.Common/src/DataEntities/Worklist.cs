/*
 * Serializable worklist implementing IWorklist; DebuggerStepThrough makes the debugger step over
 * its members.
 */
using System.Collections.Generic;
using System.Diagnostics;
using AN.InstrumentManager.Common.Contracts;
using Newtonsoft.Json;

namespace AN.InstrumentManager.Common.DataEntities
{
    [DebuggerDisplay("Worklist {WorklistName} of {InstrumentID}")]
    [DebuggerStepThrough]
    public class Worklist : IWorklist
    {
        /// <summary>
        /// Deep copy by a Newtonsoft JSON round trip, so records and their measurements come back
        /// as new objects. Only data that survives serialization is copied.
        /// </summary>
        public object Clone()
        {
            return JsonConvert.DeserializeObject<Worklist>(JsonConvert.SerializeObject(this));
        }

        public string WorklistName { get; set; }

        public string InstrumentID { get; set; }

        public string CreatedBy { get; set; }

        public List<WorklistRecord> WorklistRecords { get; set; }
    }
}
