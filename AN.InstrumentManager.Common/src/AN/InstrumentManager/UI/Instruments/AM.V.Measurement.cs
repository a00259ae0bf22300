/*
 * Converts three arrays of reflection readings into sequences of position–value pairs. The
 * positions come from the one Range that AM3Factory provides, which the constructor reads once and
 * uses for all three arrays.
 */
using ANAAC.DDC.Fractal;
using ANAAC.DDC.Fractal.Instruments;
using System.Collections.Generic;

namespace AN.InstrumentManager.UI.Instruments
{
    public class AMVMeasurement : IAutomatchicVisionMeasurement
    {
        public IEnumerable<KeyValuePair<int, double>> Geo25 { get; }

        public IEnumerable<KeyValuePair<int, double>> Geo45 { get; }

        public IEnumerable<KeyValuePair<int, double>> Geo110 { get; }

        public AMVMeasurement(double[] geo25, double[] geo45, double[] geo110)
        {
            var range = AM3Factory.Range;
            Geo25 = ConvertReflections(geo25, range);
            Geo45 = ConvertReflections(geo45, range);
            Geo110 = ConvertReflections(geo110, range);
        }

        private IEnumerable<KeyValuePair<int, double>> ConvertReflections(double[] reflections, Range range)              
        {
            var data = new List<KeyValuePair<int, double>>();
            for (int i = 0; i < range.Count; i++)
            {
                // The key for index i is Offset + i * Step, so with Offset 400 and Step 10, index
                // 2 becomes 420. Each array needs at least Count entries, or indexing throws.
                var kvp = new KeyValuePair<int, double>((range.Offset + (i * range.Step)), reflections[i]);
                data.Add(kvp);
            }
            return data;
        }

    }
}
