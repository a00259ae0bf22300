/*
 * Holds six reference arrays, one for each geometry suffix 15m, 15p, 25, 45, 75 and 110. Only code
 * inside the driver assembly can set them, and each stays null until set.
 */
using System.Diagnostics;
#pragma warning disable 1591
namespace AN.Drivers.LORVENEX.Info
{
    public class BYKmacCyanLabReferences
    {
        /// <summary>
        /// The debugger shows elements 0, 1 and 2 of each array, so these arrays are expected to
        /// hold at least three values.
        /// </summary>
        [DebuggerDisplay("{Lab15m[0]},{Lab15m[1]},{Lab15m[2]}")]
        public double[] Lab15m { get; internal set; }
        [DebuggerDisplay("{Lab15p[0]},{Lab15p[1]},{Lab15p[2]}")]
        public double[] Lab15p { get; internal set; }
        [DebuggerDisplay("{Lab25[0]},{Lab25[1]},{Lab25[2]}")]
        public double[] Lab25 { get; internal set; }
        [DebuggerDisplay("{Lab45[0]},{Lab45[1]},{Lab45[2]}")]
        public double[] Lab45 { get; internal set; }
        [DebuggerDisplay("{Lab75[0]},{Lab75[1]},{Lab75[2]}")]
        public double[] Lab75 { get; internal set; }
        [DebuggerDisplay("{Lab110[0]},{Lab110[1]},{Lab110[2]}")]
        public double[] Lab110 { get; internal set; }
    }
}
