/*
 * Plain settable worklist entry implementing IWorklistRecord. DebuggerDisplay shows its name,
 * measured flag, make, id and colour code.
 */
using System;
using System.Diagnostics;
using AN.InstrumentManager.Common.Contracts;

namespace AN.InstrumentManager.Common.DataEntities
{
    [DebuggerDisplay("WorklistRecord {Name} Measured: {Measured}; Make: {Carmake}; Id: {WorklistRecordID}; ColorCode: {ColorCode}")]
    public class WorklistRecord : IWorklistRecord
    {
        public int WorklistRecordID { get; set; }

        public string InstrumentID { get; set; }

        public string Name { get; set; }

        public string Carmake { get; set; }

        public int Coarseness { get; set; }

        public string ColorCode { get; set; }

        public bool Synchronized { get; set; }

        public bool Measured { get; set; }

        /// <summary>
        /// Uses the concrete MeasurementDataWrapper. Measured is a separate auto-property, so
        /// setting Measurement does not change it.
        /// </summary>
        public MeasurementDataWrapper Measurement { get; set; }

        public bool CoarsenessDefined { get; set; }

        public Guid MeasureRef { get; set; }
    }
}
