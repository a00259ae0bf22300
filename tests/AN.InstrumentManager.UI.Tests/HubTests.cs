/*
 * Drives InstrumentManagerHub through HubClient against the program that the shared fixture
 * starts. Each test checks both the invoke's return value and the matching event the hub pushes
 * back to the same connection. Every test opens its own connection, and most call Register before
 * any other hub method. The constructor waits until four drivers report a connected instrument, so
 * that tests do not race device discovery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using AN.InstrumentManager.Common.DataEntities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SELROTEC.DDC.Fractal;
using Xunit;

namespace AN.InstrumentManager.UI.Tests
{
    /// <summary>
    /// InstrumentManagerHub on the legacy SignalR server, called as a web client calls it.
    /// </summary>
    public class HubTests : IClassFixture<ProgramFixture>
    {
        private const string Hub = "InstrumentManagerHub";
        private readonly ProgramFixture _program;

        public HubTests(ProgramFixture program)
        {
            _program = program;
            // Blocks up to 15 s until exactly four drivers each have a connected instrument.
            // ToArray snapshots each list while drivers may still be filling it, and null entries
            // are skipped.
            Assert.True(SpinWait.SpinUntil(() => _program.Engine.GetDrivers().Count(d => d.Instruments.ToArray().Any(i => i != null && i.IsConnected)) == 4, 15000));
        }

        /// <summary>
        /// Connects under the internal address's signalr path, subscribed to this hub only.
        /// </summary>
        private HubClient Connect() => new HubClient(_program.InternalAddress + "signalr", Hub);

        [Fact]
        public void RegisterGivesTheScaleDriversAndUnregisterLetsTheClientLeave()
        {
            using (var client = Connect())
            {
                var data = client.Invoke(Hub, "Register", "shop", "en-US");

                Assert.Equal(client.ConnectionId, (string)data["connectionId"]);
                // Names are sorted before comparing, so driver order in the reply does not matter.
                Assert.Equal(new[] { "Sartorius RENNEDOR Vision", "Virtual scale (stub)" }, data["drivers"].Select(d => (string)d["name"]).OrderBy(n => n));
                // The first argument of the pushed RegisterEvent must equal the returned data
                // token for token.
                Assert.True(JToken.DeepEquals(data, client.WaitFor("RegisterEvent")[0]));

                client.Invoke(Hub, "Unregister", "shop", client.ConnectionId);
                // Unregister makes the hub send leave with this connection id as its first
                // argument.
                Assert.Equal(client.ConnectionId, (string)client.WaitFor("leave")[0]);
            }
        }

        [Fact]
        public void VersionNamesTheProgramsFileVersion()
        {
            using (var client = Connect())
            {
                var version = (JObject)client.Invoke(Hub, "GetVersion");
                // The property name is looked up case-insensitively, so the assertion does not
                // depend on how the name is cased when serialized.
                Assert.Equal("1.0.0.0", (string)version.GetValue("InstrumentManagerVersion", StringComparison.OrdinalIgnoreCase));
            }
        }

        [Fact]
        public void ActiveInstrumentsAreListedWithTheirWorklists()
        {
            using (var client = Connect())
            {
                client.Invoke(Hub, "Register", "shop", "en-US");
                var present = client.Invoke(Hub, "GetActiveInstrumentsAndWorklists", "shop", client.ConnectionId);

                // Single fails if the AMV driver is listed twice, and likewise if it does not
                // carry exactly one instrument.
                var amv = present["drivers"].Single(d => (string)d["name"] == "AutomatchicVision");
                Assert.Equal("AMV-1001", (string)amv["instruments"].Single()["serialNumber"]);
                Assert.True(JToken.DeepEquals(present, client.WaitFor("GetActiveInstrumentsAndWorklistsEvent")[0]));
            }
        }

        [Fact]
        public void SyncWorklistSendsItToTheAmvAndBringsBackWhatWasMeasured()
        {
            var worklist = new Worklist
            {
                WorklistName = "Shop",
                WorklistRecords = new List<WorklistRecord> { new WorklistRecord { WorklistRecordID = 1, Name = "Blue", Carmake = "VW", ColorCode = "B1" } },
            };
            using (var client = Connect())
            {
                client.Invoke(Hub, "Register", "shop", "en-US");
                var sync = client.Invoke(Hub, "SyncWorklist", "shop", client.ConnectionId, JsonConvert.SerializeObject(worklist), "AutomatchicVision");
                Assert.Equal("AMV-1001", (string)sync["serialNumber"]);
                // Checks that the record reached the fixture's AMV itself, not only the hub's
                // reply.
                Assert.Equal("Blue", _program.Amv.Worklist.Records.First().Name);
                // Consumes the first SyncWorklistEvent so that the WaitFor further down gets the
                // second sync's event.
                client.WaitFor("SyncWorklistEvent");

                // After a measurement at the instrument, syncing an empty worklist brings back the
                // instrument's own records, with Blue now marked measured.
                _program.Amv.Measure("Blue");
                worklist.WorklistRecords.Clear();
                sync = client.Invoke(Hub, "SyncWorklist", "shop", client.ConnectionId, JsonConvert.SerializeObject(worklist), "AutomatchicVision");

                var record = sync["worklist"]["worklistRecords"].Single();
                Assert.Equal("Blue", (string)record["name"]);
                Assert.True((bool)record["measured"]);
                Assert.True(JToken.DeepEquals(sync, client.WaitFor("SyncWorklistEvent")[0]));

                // An unknown instrument makes the hub answer with a non-OK status, which Invoke
                // turns into an InvalidOperationException that carries the hub's text.
                var error = Assert.Throws<InvalidOperationException>(() => client.Invoke(Hub, "SyncWorklist", "shop", client.ConnectionId, "{}", "NoSuchInstrument"));
                Assert.Contains("unknown", error.Message);
            }
        }

        [Fact]
        public void EngineChangesReachRegisteredClients()
        {
            using (var client = Connect())
            {
                client.Invoke(Hub, "Register", "shop", "en-US");
                // Attaching a device makes the engine push ConnectionChangedEvent and
                // UpdateDrivers to registered clients.
                var fractal = DeviceManager.Attach("FR-1102");
                try
                {
                    Assert.Equal("FR-1102", (string)client.WaitFor("ConnectionChangedEvent")[0]["serialNumber"]);
                    Assert.Contains("Virtual scale (stub)", client.WaitFor("UpdateDrivers")[0].Select(d => (string)d["name"]));
                }
                finally
                {
                    // Detached in finally so that a failed wait does not leave the device attached
                    // for other tests sharing the fixture.
                    DeviceManager.Detach(fractal);
                }
            }
        }

        [Fact]
        public void LegacyHubsAreReachedThroughTheWebHostsSignalRPath()
        {
            // BaseAddress instead of InternalAddress: the same hub, reached through the web host.
            using (var client = new HubClient(_program.BaseAddress + "signalr", Hub))
            {
                Assert.Equal(client.ConnectionId, (string)client.Invoke(Hub, "Register", "shop", "en-US")["connectionId"]);
                client.WaitFor("RegisterEvent");
            }
        }
    }
}
