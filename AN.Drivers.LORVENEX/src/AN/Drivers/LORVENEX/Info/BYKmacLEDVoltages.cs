/*
 * Eight arrays grouped by geometry, with extra Low arrays for 15m and 15p; internal setters mean
 * only driver code fills them, and unset arrays stay null.
 */
namespace AN.Drivers.LORVENEX.Info
{
    public class BYKmacLEDVoltages
    {
        public double[] Angle15m { get; internal set; }
        public double[] Angle15p { get; internal set; }
        public double[] Angle25 { get; internal set; }
        public double[] Angle45 { get; internal set; }
        public double[] Angle75 { get; internal set; }
        public double[] Angle110 { get; internal set; }
        public double[] Angle15mLow { get; internal set; }
        public double[] Angle15pLow { get; internal set; }
    }
}
