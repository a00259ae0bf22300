// Stand-in for the AMV instrument SDK, which can't be had here: a simulated instrument that
// runs in-process (see SimulatedInstrument). This file: the worklist the instrument keeps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ColorResearch.Drivers.AutomatchicVision
{
    public class AutomatchicVisionWorklist
    {
        public string Name { get; set; }

        public List<AutomatchicVisionWorklistRecord> Records { get; set; } = new List<AutomatchicVisionWorklistRecord>();

        internal AutomatchicVisionWorklist Copy()
        {
            return new AutomatchicVisionWorklist { Name = Name, Records = Records.Select(r => r.Copy()).ToList() };
        }
    }

    public class AutomatchicVisionWorklistRecord
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Carmake { get; set; }

        /// <summary>
        /// Visual coarseness of an effect paint; -1 when none is given.
        /// </summary>
        public int Coarseness { get; set; } = -1;

        public string ColorCode { get; set; }

        /// <summary>
        /// Null until the record is measured on the instrument.
        /// </summary>
        public AutomatchicVisionMeasurement Measurement { get; set; }

        public bool Measured => Measurement != null;

        internal AutomatchicVisionWorklistRecord Copy()
        {
            var copy = (AutomatchicVisionWorklistRecord)MemberwiseClone();
            copy.Measurement = Measurement?.Copy();
            return copy;
        }
    }

    /// <summary>
    /// Reflectance in percent per measuring angle (25, 45 and 110 degrees), one value per
    /// wavelength from WavelengthStart in steps of WavelengthStep nm.
    /// </summary>
    public class AutomatchicVisionMeasurement
    {
        public static readonly int[] Angles = { 25, 45, 110 };

        public DateTime TimeStamp { get; set; }

        public string SerialNumber { get; set; }

        public bool CalibrationValid { get; set; }

        public double SurfaceTemperature { get; set; }

        public int WavelengthStart { get; set; } = 400;

        public int WavelengthStep { get; set; } = 10;

        public Dictionary<int, double[]> Reflections { get; set; } = new Dictionary<int, double[]>();

        internal AutomatchicVisionMeasurement Copy()
        {
            var copy = (AutomatchicVisionMeasurement)MemberwiseClone();
            copy.Reflections = Reflections.ToDictionary(r => r.Key, r => (double[])r.Value.Clone());
            return copy;
        }
    }
}
