/*
 * Named worklist for one instrument and its records; ICloneable lets callers copy it, as Worklist
 * does.
 */
using System;
using System.Collections.Generic;
using AN.InstrumentManager.Common.DataEntities;

namespace AN.InstrumentManager.Common.Contracts
{
    public interface IWorklist : ICloneable
    {
        string WorklistName { get; set; }

        string InstrumentID { get; set; }

        string CreatedBy { get; set; }

        List<WorklistRecord> WorklistRecords { get; set; }
    }
}
