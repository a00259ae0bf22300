// Stand-in for the Fractal instrument SDK, which can't be had here: a simulated instrument that
// runs in-process (see AM3Device). This file: the AM3 worklist and what it measures.
using System.Collections.Generic;
using SELROTEC.DDC.DataExchange.Contracts;

namespace SELROTEC.DDC.Fractal.Instruments
{
    public class AM3WorkList : List<IWorkListItem>, IWorkList
    {
    }

    public class AM3WorkListItem : IWorkListItem
    {
        /// <summary>
        /// A negative coarseness means none: VisualCoarseness stays null.
        /// </summary>
        public AM3WorkListItem(string name, string carmake, int coarseness)
        {
            Name = name;
            Carmake = carmake;
            VisualCoarseness = coarseness < 0 ? (double?)null : coarseness;
        }

        public string Name { get; }

        public string Carmake { get; }

        public double? VisualCoarseness { get; }

        public SpectralMeasurement Measurement { get; set; }
    }

    /// <summary>
    /// An AM3 reading of a measurement (see Extensions.AM3MeasurementExtensions).
    /// </summary>
    public class AM3Measurement
    {
        public AM3Measurement(SpectralMeasurement measurement)
        {
            Measurement = measurement;
        }

        public SpectralMeasurement Measurement { get; }
    }

    /// <summary>
    /// Reflectance in percent by wavelength (nm) at the three angles of an AutomatchicVision.
    /// </summary>
    public interface IAutomatchicVisionMeasurement
    {
        IEnumerable<KeyValuePair<int, double>> Geo25 { get; }

        IEnumerable<KeyValuePair<int, double>> Geo45 { get; }

        IEnumerable<KeyValuePair<int, double>> Geo110 { get; }
    }

    /// <summary>
    /// What an AM3 measures: its wavelengths and its geometries (aspecular angle first).
    /// </summary>
    public static class AM3Factory
    {
        public static Range Range { get; } = new Range(400, 10, 31);

        public static readonly string[] Geometries = { "-15as45", "15as45", "25as45", "45as45", "75as45", "110as45" };
    }
}
