/*
 * Holds one worklist entry, which WorkList stores and finds by WorkListRecordID. It keeps
 * identifiers, timestamps, pin flags, texture values, nullable temperatures and sparkling values,
 * and per-geometry reflection arrays.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;



namespace AN.Drivers.LORVENEX.Info
{
    /// <summary>
    /// Holds all properties of a single worklist record
    /// </summary>
    [DebuggerDisplay("ID={WorkListRecordID},Name={Name},Coarseness={Coarseness}")]
    public class WorkListRecord
    {
        /// <summary>
        /// This dictionary is created once with room for six entries and has no setter, so callers
        /// fill it in place. Add throws on a repeated GeometryCode, while the indexer replaces the
        /// value.
        /// </summary>
        public Dictionary<Enums.GeometryCode, double[]> Reflections { get; } =
            new Dictionary<Enums.GeometryCode, double[]>(6);

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkListRecord" /> class.
        /// </summary>
        public WorkListRecord()
        {
            // Both temperatures start with no value, so a missing reading can be told apart from
            // 0.0.
            SurfaceTemperature = new double?();
            UnitTemperature = new double?();
        }

        /// <summary>
        /// WorkList.TryGetByWorklistRecordId returns the first record with a matching ID, so a
        /// later record with the same ID is never found.
        /// </summary>
        public int WorkListRecordID { get; set; }

        public string Name { get; set; }

        public int Identifier { get; set; }

        public DateTime Timestamp { get; set; }

        public DateTime QCalCheckCAM { get; set; }

        public DateTime QCalCheckCOL { get; set; }

        public bool PinCheckEnabled { get; set; }

        public bool PinsPressed { get; set; }

        public int Rotations { get; set; }

        public double Glints25 { get; set; }

        public double Glints45 { get; set; }

        public double Glints75 { get; set; }

        public double DiffuseCoarseness { get; set; }

        public double Coarseness { get; set; }

        public double? SurfaceTemperature { get; set; }

        public double? UnitTemperature { get; set; }

        public double? Graininess { get; set; }

        public double? SparklingGrade15 { get; set; }

        public double? SparklingIntensity15 { get; set; }

        public double? SparklingArea15 { get; set; }

        public double? SparklingGrade45 { get; set; }

        public double? SparklingIntensity45 { get; set; }

        public double? SparklingArea45 { get; set; }

        public double? SparklingGrade75 { get; set; }

        public double? SparklingIntensity75 { get; set; }

        public double? SparklingArea75 { get; set; }

        public double? IntEmission { get; set; }

        public double? Fluoro { get; set; }
    }
}
