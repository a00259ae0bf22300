/*
 * One worklist entry: identity and colour data, synchronized and measured flags, an attached
 * measurement and a Guid reference. Coarseness is a plain int, with CoarsenessDefined kept beside
 * it.
 */
using System;

namespace AN.InstrumentManager.Common.Contracts
{
    public interface IWorklistRecord
    {
        int WorklistRecordID { get; set; }

        string InstrumentID { get; set; }

        string Name { get; set; }

        string Carmake { get; set; }

        int Coarseness { get; set; }

        string ColorCode { get; set; }

        bool Synchronized { get; set; }

        bool Measured { get; set; }

        DataEntities.MeasurementDataWrapper Measurement { get; set; }

        bool CoarsenessDefined { get; set; }

        Guid MeasureRef { get; set; }
    }
}
