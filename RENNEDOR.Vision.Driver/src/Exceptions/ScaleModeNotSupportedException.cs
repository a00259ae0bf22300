/*
 * The proxy raises this when a reply's content type is not JSON. The message tells the user how to
 * switch the scale to JSON.
 */
using System;

namespace RENNEDOR.Vision.Driver.Exceptions
{
    public class ScaleModeNotSupportedException : Exception
    {
        public ScaleModeNotSupportedException() : base("Scale is not setup in JSON mode. On the scale, please go to Settings -> Application -> Rest protocol and select JSON as communication protocol.")
        {
        }
    }
}
