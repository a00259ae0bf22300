/*
 * xUnit tests drive the SignalR hubs of the program that ProgramFixture runs. HubClient invokes
 * hub methods and waits for the events the server pushes, such as UpdateStatus and
 * RequestActionExecution. Each scale is simulated: native libscal_cli calls set the load and press
 * keys, SimulatedBalance answers on its own port, and the fixture's VisionScale process takes
 * commands on standard input. The scale brand and COM port are global settings. Each test instance
 * saves them when it is built and puts them back in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using AN.InstrumentManager.UI.Properties;
using AN.MM.Mix.Process;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using Newtonsoft.Json.Linq;
using Scale.Drivers.Tests.Helpers;
using Xunit;

namespace AN.InstrumentManager.UI.Tests
{
    /// <summary>
    /// The pour-by-pour mix process on the legacy scale hubs, which reach the older scale drivers by
    /// instrument type name: the stub scale, the simulated Mettler balance and V7500 scale (by ScaleBrand),
    /// the Sartorius scale (on the V7500 stand-in) and the simulated Vision scale.
    /// </summary>
    public class HubTestsScales : IClassFixture<ProgramFixture>, IDisposable
    {
        /// <summary>
        /// Key code passed to Sim_press_key. A press while the mix runs is expected to raise one
        /// Next request.
        /// </summary>
        private const int MemKey = 119;
        private readonly ProgramFixture _program;
        /// <summary>
        /// Captured when the instance is built, because tests overwrite these global settings;
        /// Dispose restores them.
        /// </summary>
        private readonly string _brand = Settings.Default.ScaleBrand;
        private readonly string _port = Settings.Default.RENNEDOR_ComPort;

        /// <summary>
        /// These calls drive the simulated scale in-process: one sets the weight it reads, the
        /// other presses a key.
        /// </summary>
        [DllImport("libscal_cli.so")] private static extern void Sim_load(double grams);
        [DllImport("libscal_cli.so")] private static extern void Sim_press_key(int code);

        /// <summary>
        /// The static constructor runs once, before any test in the class. It puts the stub
        /// directory ahead of the existing PATH so that directory is searched first.
        /// </summary>
        static HubTestsScales()
        {
            // The V7500 driver runs taskkill before opening the scale: the stand-in in stubs/scal_cli.
            Environment.SetEnvironmentVariable("PATH", SimulatedDevice.StubPath("scal_cli") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        public HubTestsScales(ProgramFixture program)
        {
            _program = program;
            // As the program's ViewModelLocator does at the start.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            // The V7500 (and the Sartorius scale on it) sits on a COM port.
            Settings.Default.RENNEDOR_ComPort = "COM3";
        }

        public void Dispose()
        {
            // Restoring here means a brand or port changed by a failing test does not leak into
            // the next test.
            Settings.Default.ScaleBrand = _brand;
            Settings.Default.RENNEDOR_ComPort = _port;
        }

        /// <summary>
        /// Builds a one-layer mix in grams with one component per amount. Components get sequence
        /// numbers from 0, density 1 and descriptions "T0", "T1" and so on. The Guid gives each log
        /// a distinct id, so the results and deletes of one test cannot match another test's mix.
        /// </summary>
        private static MixLog Log(params double[] desired)
        {
            var layer = new MixLayer { Number = 1, UnitOfMeasure = (int)UnitOfMeasure.Gram };
            layer.Components.AddRange(desired.Select((d, i) => new MixComponent { SequenceNumber = i, DesiredAmount = d, Density = 1, Description = "T" + i }));
            var log = new MixLog { Id = "mix-" + Guid.NewGuid().ToString("N") };
            log.Layers.Add(layer);
            return log;
        }

        private HubClient Connect(string hub) => new HubClient(_program.InternalAddress + "signalr", hub);

        /// <summary>
        /// Every call sends "shop" and the client's connection id ahead of the method's own
        /// arguments.
        /// </summary>
        private static JToken Call(HubClient client, string hub, string method, params object[] args) =>
            client.Invoke(hub, method, new object[] { "shop", client.ConnectionId }.Concat(args).ToArray());

        [Fact]
        public void StubScaleHubRunsTheMixPourByPour()
        {
            const string hub = "StubScaleHub";
            using (var client = Connect(hub))
            {
                var log = Call(client, hub, "StartMix", Log(100, 50, 20), 1);
                // 103 poured against 100 wanted is reported as Correct.
                Call(client, hub, "SetWeight", 103.0);
                Assert.Equal(PourStatus.Correct, client.WaitFor("UpdateStatus")[0]["pourStatus"].ToObject<PourStatus>());

                Assert.Equal(1, (int)Call(client, hub, "NextToner")["selectedComponentIndex"]);
                Call(client, hub, "SetWeight", 40.0);
                // 40 poured against 50 wanted is reported as UnderPour.
                Assert.Equal(PourStatus.UnderPour, client.WaitFor("UpdateStatus")[0]["pourStatus"].ToObject<PourStatus>());
                // Skip moves on to the third component, index 2.
                Assert.Equal(2, (int)Call(client, hub, "Skip")["selectedComponentIndex"]);
                var layer = Call(client, hub, "Recalculate");
                layer = Call(client, hub, "NextLayer", layer);
                // Setting a batch id returns the same layer that NextLayer produced.
                Assert.True(JToken.DeepEquals(layer, Call(client, hub, "UpdateBatchIdForActiveToner", "T2", "B7")));

                log = Call(client, hub, "PauseMix");
                Assert.Equal(MixState.Paused, log["state"].ToObject<MixState>());
                Call(client, hub, "ResumeMix", log, 1);
                Call(client, hub, "SetWeight", 10.0);
                client.WaitFor("UpdateStatus");
                // One SetWeight brings exactly one status update; a second one does not arrive
                // within 500 ms.
                Assert.Throws<TimeoutException>(() => client.WaitFor("UpdateStatus", timeoutMs: 500));
                Assert.Equal(MixLayerState.Completed, Call(client, hub, "CompleteLayer", false)["layers"][0]["state"].ToObject<MixLayerState>());
                Assert.Equal(MixState.Completed, Call(client, hub, "CompleteMix")["state"].ToObject<MixState>());
            }
        }

        [Fact]
        public void PMAV7500HubMixesOnTheMettlerBalanceWhenThatIsTheBrand()
        {
            using (var balance = new SimulatedBalance())
            using (var client = Connect("PMAV7500Hub"))
            {
                Settings.Default.ScaleBrand = "Mettler";
                // The brand and the port are changed after the client connects and before the mix
                // starts. With these settings the hub reaches the simulated balance.
                Settings.Default.RENNEDOR_ComPort = balance.PortName;
                Call(client, "PMAV7500Hub", "StartMix", Log(100, 50), 1);
                balance.Operate("weight 97");

                // 97 on a target of 100 is 97 percent.
                client.WaitFor("UpdateStatus", s => (double)s[0]["percentage"] == 97);
                Assert.Equal(97, (double)Call(client, "PMAV7500Hub", "CompleteMix")["layers"][0]["components"][0]["poured"]);
            }
        }

        [Fact]
        public void PMAV7500HubMixesOnTheV7500ScaleAndItsKeyAsksForTheNextToner()
        {
            // The simulated scale starts empty.
            Sim_load(0);
            using (var client = Connect("PMAV7500Hub"))
            {
                Settings.Default.ScaleBrand = "RENNEDOR";
                Call(client, "PMAV7500Hub", "StartMix", Log(100, 50), 1);
                // Pausing and resuming puts the mix in the resumed state that the single-request
                // check below depends on.
                Call(client, "PMAV7500Hub", "ResumeMix", Call(client, "PMAV7500Hub", "PauseMix"), 1);
                Sim_load(97);

                // The V7500 reads against the target, as the Mettler's preset tare does.
                client.WaitFor("UpdateStatus", s => (double)s[0]["poured"] == 97 && (int)s[0]["percentage"] == 97);
                Sim_press_key(MemKey);
                Assert.Equal(MixActions.Next, client.WaitFor("RequestActionExecution")[0].ToObject<MixActions>());
                // The resumed mix asks once: one press, one request.
                Assert.Throws<TimeoutException>(() => client.WaitFor("RequestActionExecution", timeoutMs: 500));
                Assert.Equal(1, (int)Call(client, "PMAV7500Hub", "NextToner")["selectedComponentIndex"]);
                Sim_load(137);
                // The scale now reads 137 in total. After the first component's 97, that leaves 40
                // poured of 50, which is 80 percent.
                client.WaitFor("UpdateStatus", s => (double)s[0]["poured"] == 40 && (int)s[0]["percentage"] == 80);
                Assert.Equal(new[] { 97.0, 40.0 }, Call(client, "PMAV7500Hub", "CompleteMix")["layers"][0]["components"].Select(c => (double)c["poured"]));
            }
        }

        [Fact]
        public void SartoriusHubReportsWeightsBetweenConnectAndDisconnect()
        {
            Sim_load(0);
            using (var client = Connect("SartoriusHub"))
            {
                Assert.True((bool)client.Invoke("SartoriusHub", "Connect"));
                // A second Connect also returns true.
                Assert.True((bool)client.Invoke("SartoriusHub", "Connect"));
                Assert.True((bool)client.Invoke("SartoriusHub", "SetWeight", 5.0));
                Sim_load(2.5);

                // With 5.0 set and 2.5 on the scale, the update reports 2.5 − 5.0 = −2.5.
                client.WaitFor("UpdateStatus", s => (double)s[0] == -2.5);
                // Connected twice, subscribed once.
                Assert.Throws<TimeoutException>(() => client.WaitFor("UpdateStatus", s => (double)s[0] == -2.5, 300));
                // Disconnect ends the subscription before the client is disposed.
                client.Invoke("SartoriusHub", "Disconnect");
            }
        }

        [Fact]
        public void RENNEDORVisionHubQueuesMixesAndReadsClearsAndDeletesThem()
        {
            const string hub = "RENNEDORVisionHub";
            var request = new SyncRequest { SerialNumber = "VS-1001" };
            using (var client = Connect(hub))
            {
                var weighed = Log(10, 20);
                // On this hub, StartMix queues the layer for the scale instead of running it pour
                // by pour.
                Assert.Equal(MixLayerState.Queued, Call(client, hub, "StartMix", weighed)["layers"][0]["state"].ToObject<MixLayerState>());
                _program.VisionScale.StandardInput.WriteLine("weigh");
                // The simulated scale is told to weigh and must answer "ok" before the results are
                // synced.
                Assert.Equal("ok", _program.VisionScale.StandardOutput.ReadLine());

                var results = Call(client, hub, "Sync", request);
                // Sync returns results that include the weighed mix's id; after ClearResults the
                // id is gone.
                Assert.Contains(weighed.Id, results.ToString());
                Call(client, hub, "ClearResults", request);
                Assert.DoesNotContain(weighed.Id, Call(client, hub, "Sync", request).ToString());

                // The scale takes no zero amount: one under 0.1 goes out, and is logged, as 0.1.
                var queued = Log(30, 0.04);
                // The second amount of 0.04 is below 0.1, so the queued component shows 0.1.
                Assert.Equal(0.1, (double)Call(client, hub, "StartMix", queued)["layers"][0]["components"][1]["desiredAmount"]);
                // Deleting the queued mix by serial number and mix id reports one deleted.
                Assert.Equal(1, (int)Call(client, hub, "DeleteMix", new DeleteMixRequest { SerialNumber = "VS-1001", MixId = queued.Id }));

                var error = Assert.Throws<InvalidOperationException>(() => Call(client, hub, "StartMix", Log(10), "no-such-scale"));
                // The error message names the unrecognized instrument id.
                Assert.Contains("Unrecognized instrumentId", error.Message);
            }
        }
    }
}
