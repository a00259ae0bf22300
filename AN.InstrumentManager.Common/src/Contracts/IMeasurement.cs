/*
 * Measurement fields read from or written to instruments. Every member is nullable or a reference
 * type, so a missing value reads as null. Reflections can only be set, never read through this
 * contract.
 */
using System;
using System.Collections.Generic;
using AN.InstrumentManager.Common.DataEntities;

namespace AN.InstrumentManager.Common.Contracts
{
    public interface IMeasurement
    {
        bool? Successfull { get; set; }

        string CatalogNumber { get; set; }

        string Description { get; set; }

        string SerialNumber { get; set; }

        double? SurfaceTemperature { get; set; }

        bool? CalibrationStatus { get; set; }

        string Name { get; set; }

        int? ID { get; set; }

        Guid? Guid { get; set; }

        DateTime? TimeStamp { get; set; }

        List<Reflection> Reflections { set; }
    }
}
