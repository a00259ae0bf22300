/*
 * Reaches the SignalR 2 hubs on the web host's signalr2 path with HubClient. DevicesHub pushes the
 * driver list on connect and again on refresh, while MixHub forwards weights and keys from a
 * Mettler balance on a serial port. The mix test points the engine at that balance for its
 * duration and restores the saved scale settings in finally.
 */
using System.Linq;
using System.Threading;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.UI.Properties;
using AN.MM.Mix.Process;
using Scale.Drivers.Tests.Helpers;
using Xunit;

namespace AN.InstrumentManager.UI.Tests
{
    /// <summary>
    /// The SignalR 2 hubs on the web host (/signalr2), which reach the instrument engine.
    /// </summary>
    public class HubTestsSignalr2 : IClassFixture<ProgramFixture>
    {
        private readonly ProgramFixture _program;

        public HubTestsSignalr2(ProgramFixture program)
        {
            _program = program;
        }

        private HubClient Connect(string hub) => new HubClient(_program.BaseAddress + "signalr2", hub);

        [Fact]
        public void DevicesHubSendsTheDriversOnConnectAndOnRefresh()
        {
            using (var client = Connect("DevicesHub"))
            {
                // Driver objects here use "Name" with a capital N, unlike the legacy hub's "name".
                Assert.Contains("Fractal", client.WaitFor("UpdateDrivers")[0].Select(d => (string)d["Name"]));

                client.Invoke("DevicesHub", "refresh_device");
                // Searches the whole serialized argument, so the serial may sit anywhere inside
                // the driver list.
                Assert.Contains("FR-1001", client.WaitFor("UpdateDrivers")[0].ToString());
            }
        }

        [Fact]
        public void MixHubReportsTheMettlerBalancesWeightsAndKeysWhileMixing()
        {
            var brand = Settings.Default.ScaleBrand;
            var port = Settings.Default.RENNEDOR_ComPort;
            using (var balance = new SimulatedBalance())
            {
                try
                {
                    // Restored in finally from the brand and port saved above.
                    _program.Engine.SetComPortConfig(false, "mettler", balance.PortName);
                    // Mixing starts only once the Mettler driver has an active instrument.
                    Assert.True(SpinWait.SpinUntil(() => _program.Engine.GetDriver(InstrumentType.MettlerBBA)?.ActiveInstrument != null, 10000));
                    using (var client = Connect("MixHub"))
                    {
                        client.Invoke("MixHub", "start_mix");
                        client.Invoke("MixHub", "set_target_weight", 100.0);
                        balance.Operate("weight 97");
                        // A reading of 97 against the target of 100 is reported as -3, the
                        // difference from the target. The predicate skips any earlier weight
                        // updates.
                        client.WaitFor("UpdateWeight", w => (double)w[0] == -3);

                        balance.Operate("key 2");
                        // Key 2 on the balance comes back to the client as a Pause request.
                        Assert.Equal(MixActions.Pause, client.WaitFor("RequestActionExecution")[0].ToObject<MixActions>());
                        client.Invoke("MixHub", "stop_mix");
                    }
                }
                finally
                {
                    _program.Engine.SetComPortConfig(true, brand, port);
                }
            }
        }
    }
}
