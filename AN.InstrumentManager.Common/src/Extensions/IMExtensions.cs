/*
 * Reduces a list of instruments to one entry per serial number, matched case-insensitively. When a
 * serial has more than one USB connection, the first USB entry is kept; otherwise the first entry
 * with that serial is kept. Results are produced lazily as the caller enumerates.
 */
namespace AN.InstrumentManager.Common.Extensions
{
    using Contracts;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>Class with some extension methods used</summary>
    public static class IMExtensions
    {
        /// <summary>Filters the by serial number.</summary>
        /// <param name="instruments">The instruments.</param>
        /// <returns></returns>
        public static IEnumerable<IInstrument> FilterBySerialNumber(this IEnumerable<IInstrument> instruments)
        {
            // Because the method uses yield, this check runs when enumeration starts, not when the
            // method is called.
            if (instruments == null)
            {
                throw new ArgumentNullException("The given parameter instruments was null");
            }

            // One materialized list lets the repeated Count, Any and First scans walk the source
            // only once.
            IList<IInstrument> instrumentsList = instruments as IList<IInstrument> ?? instruments.ToList();

            // A null serial number becomes one distinct entry, but the branches below require a
            // non-null serial, so such instruments are dropped.
            IEnumerable<string> serialNumbers = instrumentsList.Select(i => i.SerialNumber).Distinct(StringComparer.InvariantCultureIgnoreCase);

            foreach (string serialNumber in serialNumbers)
            {
                // Trace for serial "AB1" with entries [WIFI, USB, USB]: the count is 2, so the
                // first USB entry is yielded. With [WIFI, USB] the count is 1, so the else branch
                // yields the WIFI entry.
                if (instrumentsList.Count(instrument => instrument.SerialNumber != null && !string.IsNullOrEmpty(instrument.ConnectionType) && string.Equals(instrument.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase) && instrument.ConnectionType.Equals("USB", StringComparison.InvariantCultureIgnoreCase)) > 1)
                {
                    yield return instrumentsList.First(instrument => string.Equals(instrument.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase) && instrument.ConnectionType.Equals("USB", StringComparison.InvariantCultureIgnoreCase));
                }
                else if (instrumentsList.Any(instrument => instrument.SerialNumber != null && string.Equals(instrument.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase)))
                {
                    yield return instrumentsList.First(instrument => string.Equals(instrument.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase));
                }
            }
        }
    }
}
