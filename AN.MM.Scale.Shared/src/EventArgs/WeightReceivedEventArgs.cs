/*
 * Event data carrying one weight reading, raised through IScalePlugin.WeightReceived.
 */
using System;

namespace AN.MM.Scale.Shared.EventArgs
{
    public class WeightReceivedEventArgs : System.EventArgs
    {
        public readonly double Weight;

        public WeightReceivedEventArgs(double weight)
        {
            Weight = weight;
        }
    }
}
