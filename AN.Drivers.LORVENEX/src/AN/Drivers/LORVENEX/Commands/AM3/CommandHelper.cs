/*
 * Shared helpers for the AM3 commands: fixed-width space padding for text fields, two-digit BCD
 * packing for date parts, lenient date parsing, and reading a block of reflectance values out of
 * split spectrum text.
 */
namespace AN.Drivers.LORVENEX.Commands.AM3
{
    #region Using Directives
    using System;
    using System.Globalization;
    #endregion

    internal static class CommandHelper
    {
        #region Constants
        private const int COUNT = 31;
        private const int GEOMETRY_COUNT = 3;
        #endregion

        /// <summary>
        /// Returns exactly maxLength characters: longer input is cut and shorter input is
        /// right-padded with spaces, e.g. "ABC" with 5 gives "ABC  "; null input throws.
        /// </summary>
        public static string FillSpaces(string input, int maxLength)
        {
            if (input.Length > maxLength)
            {
                return input.Substring(0, maxLength);
            }

            return input.PadRight(maxLength);
        }

        /// <summary>
        /// Packs 0–99 with the tens digit in the high nibble and the units digit in the low nibble:
        /// 47 gives (4 &lt;&lt; 4) + 7 = 0x47; any value out of range becomes 0.
        /// </summary>
        public static byte convertToBCD(int bCode)
        {
            if (bCode > 99 || bCode < 0) { return 0; }

            var tens = bCode / 10;
            var residual = Convert.ToByte(bCode - 10 * tens);

            var result = (((Convert.ToByte(tens)) << 4) + residual);

            return (byte)result;
        }

        /// <summary>
        /// Parses the trimmed string with the invariant culture; falls back to the current time when it cannot be parsed.
        /// </summary>
        public static DateTime StringToDate(string dateTimeString)
        {
            // Trim sits inside the try, so a null string is also caught and yields the current
            // time.
            try
            {
                return DateTime.Parse(dateTimeString.Trim(), CultureInfo.InvariantCulture);
            }
            catch
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Reads 93 consecutive entries starting at offset and divides each by 100, e.g. "85.5"
        /// becomes 0.855; an array too short for offset + 93, or text that does not parse, throws.
        /// </summary>
        public static double[] FilterReflectances(string[] spectrumValues, int offset)
        {
            var result = new double[COUNT * GEOMETRY_COUNT];
            for (var i = offset; i < (COUNT * GEOMETRY_COUNT) + offset; i++)
            {
                result[i - offset] = double.Parse(spectrumValues[i], CultureInfo.InvariantCulture);
                result[i - offset] /= 100.0;
            }
            return result;
        }
    }
}
