/*
 * Six geometry arrays named like BYKmacCyanLabReferences but with no debugger display; unset
 * arrays stay null.
 */
namespace AN.Drivers.LORVENEX.Info
{
    public class BYKmacLabValues
    {
        public double[] Lab15m { get; internal set; }
        public double[] Lab15p { get; internal set; }
        public double[] Lab25 { get; internal set; }
        public double[] Lab45 { get; internal set; }
        public double[] Lab75 { get; internal set; }
        public double[] Lab110 { get; internal set; }
    }
}
