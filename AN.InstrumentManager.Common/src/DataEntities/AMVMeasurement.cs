/*
 * Converts three arrays of doubles into sequences of key-value pairs, with keys computed from one
 * Range read from AM3Factory so that all three sequences share the same keys.
 */
using SELROTEC.DDC.Fractal;
using SELROTEC.DDC.Fractal.Instruments;
using System.Collections.Generic;

namespace AN.InstrumentManager.Common.DataEntities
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
            var res = new List<KeyValuePair<int, double>>();
            for (int i = 0; i < range.Count; i++)
            {
                // The key is Offset + i*Step, so Offset 400 and Step 10 give keys 400, 410, 420;
                // reflections must hold at least range.Count values, and any extra values are
                // ignored.
                var pair = new KeyValuePair<int, double>(range.Offset + (i * range.Step), reflections[i]);
                res.Add(pair);
            }
            return res;
        }
    }
}
