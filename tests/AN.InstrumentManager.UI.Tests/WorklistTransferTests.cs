/*
 * Drives the AMV and Fractal drivers directly, without the program. It sends one-record worklists
 * and reads them back after a measurement at the instrument. The AMV test checks that accented
 * text comes back as plain ASCII. The Fractal test checks that the driver follows the device being
 * attached and detached. Both tests share one logger.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AN.IM.Shared.Logger;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.UI.InstrumentEngine.Drivers;
using AN.InstrumentManager.UI.InstrumentEngine.Instruments;
using ColorResearch.Drivers.AutomatchicVision;
using SELROTEC.DDC.Fractal;
using Xunit;

namespace AN.InstrumentManager.UI.Tests
{
    /// <summary>
    /// Worklists sent to the spectrophotometers through the engine's drivers and read back once
    /// measured at the (simulated) instrument.
    /// </summary>
    public class WorklistTransferTests
    {
        private static readonly ILogger Logger = new Logger(false, false, new ApplicationInsightsTelemetryClient(string.Empty));

        /// <summary>
        /// Builds a Shop worklist with one record, ID 1 and colour code F3. The AMV test passes
        /// coarseness -1 and the Fractal test passes 3.
        /// </summary>
        private static Worklist NewWorklist(string name, string carmake, int coarseness) => new Worklist
        {
            WorklistName = "Shop",
            WorklistRecords = new List<WorklistRecord>
            {
                new WorklistRecord { WorklistRecordID = 1, Name = name, Carmake = carmake, ColorCode = "F3", Coarseness = coarseness },
            },
        };

        [Fact]
        public void AmvWorklistIsSentInAsciiAndComesBackMeasured()
        {
            var amv = SimulatedInstrument.Add("AMV-0101");
            try
            {
                using (var driver = new AutomatchicVisionDriver(Logger))
                {
                    // The SDK finds the instrument in the background.
                    Assert.True(SpinWait.SpinUntil(() => driver.Instruments.ToArray().Any(i => i?.SerialNumber == "AMV-0101"), 15000));
                    // Worklist calls are made only after one found instrument is made active.
                    driver.SetActiveInstrument(driver.Instruments.Single(i => i.SerialNumber == "AMV-0101").Id);

                    // Sent with accented text and read back in ASCII form, so "Café rouge" becomes
                    // "Cafe rouge" and "Škoda" becomes "Skoda".
                    Assert.True(driver.SetWorklist(NewWorklist("Café rouge", "Škoda", -1)));
                    amv.Measure("Cafe rouge");
                    // Single fails if the record is missing under its ASCII name or appears twice.
                    var record = driver.GetWorklist().WorklistRecords.Single(r => r.Name == "Cafe rouge");

                    Assert.Equal("Skoda", record.Carmake);
                    Assert.True(record.Measured);
                    Assert.Equal("AMV-0101", record.Measurement.SerialNumber);
                }
            }
            finally
            {
                // Removed in finally so that other tests do not find this instrument.
                SimulatedInstrument.Remove(amv);
            }
        }

        [Fact]
        public void FractalInstrumentFollowsPluggingAndKeepsItsWorklist()
        {
            var device = DeviceManager.Attach("FR-0101");
            using (var driver = new FractalInstrumentDriver(Logger))
            {
                // The driver finds the device attached before it was built and makes that device
                // active.
                var instrument = Assert.IsType<FractalInstrument>(driver.ActiveInstrument);
                Assert.Equal("FR-0101", instrument.SerialNumber);

                Assert.True(driver.SetWorklist(NewWorklist("Red", "VW", 3)));
                device.Measure("Red");
                var record = driver.GetWorklist().WorklistRecords.Single();

                Assert.Equal("VW", record.Carmake);
                // Coarseness 3 survives the round trip through the device.
                Assert.Equal(3, record.Coarseness);
                Assert.True(record.Measured);

                // Detaching alone, with no further driver call, empties the instrument list and
                // clears the active instrument.
                DeviceManager.Detach(device);
                Assert.Empty(driver.Instruments);
                Assert.Null(driver.ActiveInstrument);
            }
        }
    }
}
