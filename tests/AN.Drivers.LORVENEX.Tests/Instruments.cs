using System.Linq;
using AN.Drivers.LORVENEX;
using AN.Drivers.LORVENEX.Drivers;
using Xunit;

// The simulated instruments (stubs/bykusbcom) open one connection at a time, as the real library does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AN.Drivers.LORVENEX.Tests
{
    /// <summary>
    /// Connects a driver to the one simulated instrument it finds.
    /// </summary>
    internal static class Instruments
    {
        public static BYKConnection Connect(BaseDriver driver)
        {
            var connection = (driver is BYKShared shared ? shared.GetInstruments(true)
                : driver is AM3Driver am3 ? am3.GetInstruments(true)
                : ((BYKTriGlossDriver)driver).GetInstruments(true)).Single();
            driver.Connect(connection);
            return connection;
        }

        /// <summary>
        /// Sends one command frame to the instrument and returns its reply: reads back what no driver getter reads.
        /// </summary>
        public static string Ask(BYKConnection connection, params byte[] command)
        {
            var handle = 0;
            NativeWrapper.Instance.Open(connection, ref handle);
            try
            {
                return NativeWrapper.ExecuteFmtCommand(handle, command);
            }
            finally
            {
                NativeWrapper.Instance.Close(handle);
            }
        }
    }
}
