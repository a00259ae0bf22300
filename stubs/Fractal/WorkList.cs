// Stand-in for the Fractal instrument SDK, which can't be had here: a simulated instrument that
// runs in-process (see Instruments/AM3Device). This file: the worklist contracts.
using System.Collections.Generic;
using SELROTEC.DDC.DataExchange.Contracts;

namespace SELROTEC.DDC.Fractal
{
    public interface IWorkList : IEnumerable<IWorkListItem>
    {
        int Count { get; }

        void Add(IWorkListItem item);
    }

    public interface IWorkListItem
    {
        string Name { get; }

        /// <summary>
        /// Null until the item is measured.
        /// </summary>
        SpectralMeasurement Measurement { get; }
    }

    /// <summary>
    /// The wavelengths measured: Count values from Offset nm in steps of Step nm.
    /// </summary>
    public class Range
    {
        public Range(int offset, int step, int count)
        {
            Offset = offset;
            Step = step;
            Count = count;
        }

        public int Offset { get; }

        public int Step { get; }

        public int Count { get; }
    }
}
