/*
 * Holds one gloss reading as an angle and a value.
 */
using System.Diagnostics;

namespace AN.Serialization.Instruments
{
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class GlossInfo
    {
        public GlossInfo()
        {
        }

        public int Angle { get; set; }

        public double Value { get; set; }

        public GlossInfo(int angle, double value)
        {
            Angle = angle;
            Value = value;
        }

        /// <summary>
        /// If the text does not parse as an integer, Angle stays 0 while Value is still set. For
        /// example, "60" gives 60 and "60°" gives 0.
        /// </summary>
        public GlossInfo(string angle, double value)
        {
            int a;
            if (int.TryParse(angle, out a))
            {
                Angle = a;
            }
            Value = value;
        }

        /// <summary>
        /// Shows, for example, {[60, 92.5]}.
        /// </summary>
        private string DebuggerDisplay { get { return $"{{[{Angle}, {Value}]}}"; } }
    }
}
