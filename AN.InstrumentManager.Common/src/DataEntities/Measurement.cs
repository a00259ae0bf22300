/*
 * Holds one measurement's data as settable properties behind the IMeasurement contract; many
 * value-typed properties are nullable, so an unset value stays distinct from a default.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace AN.InstrumentManager.Common.DataEntities
{
    [DebuggerDisplay("Measurement {Name} (ID {ID})")]
    public class Measurement : AN.InstrumentManager.Common.Contracts.IMeasurement
    {
        public bool? Successfull { get; set; }
        public string CatalogNumber { get; set; }
        public string Description { get; set; }
        public string SerialNumber { get; set; }
        public double? SurfaceTemperature { get; set; }
        public bool? CalibrationStatus { get; set; }
        public string Name { get; set; }
        public int? ID { get; set; }
        public Guid? Guid { get; set; }
        public DateTime? TimeStamp { get; set; }
        /// <summary>
        /// Not initialized here, so this stays null until a caller assigns a list.
        /// </summary>
        public List<Reflection> Reflections { get; set; }
        /// <summary>
        /// Unlike the nullable properties above, this and ProbabilityPercentage cannot be null;
        /// unset they read false and 0.
        /// </summary>
        public bool Solid { get; set; }
        public double ProbabilityPercentage { get; set; }
    }

}
