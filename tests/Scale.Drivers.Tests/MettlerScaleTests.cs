/*
 * Runs MettlerScale against a fresh simulated balance in each test. Connecting must raise
 * ConnectionChanged and fill in the device info. A tare must finish against the standard simulator
 * and stay pending against one started with "--lacks T". A target weight followed by pan loads and
 * a key press must come back through the WeightReceived and ButtonPressed events. Nested usings
 * dispose the scale before the balance, so the port is closed before socat is ended.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using AN.MM.Scale.Shared.Model;
using Mettler.Driver;
using Scale.Drivers.Tests.Helpers;
using Xunit;

namespace Scale.Drivers.Tests
{
    public class MettlerScaleTests
    {
        /// <summary>
        /// Milliseconds allowed for each task wait and each event wait.
        /// </summary>
        private const int Timeout = 5000;

        [Fact]
        public async Task ConnectAsync_ReadsSerialNumberAndFirmware()
        {
            using (var balance = new SimulatedBalance())
            using (var scale = new MettlerScale(balance.PortName))
            {
                var changed = false;
                scale.ConnectionChanged += (s, e) => changed = true;

                Assert.True(await scale.ConnectAsync(timeoutInSeconds: 5));

                Assert.True(changed);
                Assert.Equal("B123456789", scale.Info.SerialNumber);
                Assert.Equal("10.28.0.493.142", scale.Info.FirmwareVersion);
            }
        }

        [Fact]
        public async Task Tare_FinishesOnTheBalancesReply_AndAnESReplyLeavesItUnfinished()
        {
            using (var balance = new SimulatedBalance())
            using (var scale = new MettlerScale(balance.PortName))
            {
                await scale.ConnectAsync(timeoutInSeconds: 5);
                // Wait returns false if TareAsync has not finished within the time.
                Assert.True(scale.TareAsync().Wait(Timeout));
            }

            using (var balance = new SimulatedBalance("--lacks T"))
            using (var scale = new MettlerScale(balance.PortName))
            {
                await scale.ConnectAsync(timeoutInSeconds: 5);
                // Against this simulator the tare stays unfinished for a full second, yet the
                // connection stays up.
                Assert.False(scale.TareAsync().Wait(1000));
                Assert.True(scale.Connected);
            }
        }

        [Fact]
        public async Task SetWeightAsync_SetsTheTarget_ThenReportsWeightsAndKeys()
        {
            using (var balance = new SimulatedBalance())
            using (var scale = new MettlerScale(balance.PortName))
            {
                // The events fire off the test's thread; blocking collections hand the values
                // over, and TryTake waits for them with a timeout.
                var weights = new BlockingCollection<double>();
                var buttons = new BlockingCollection<ScaleButton>();
                scale.WeightReceived += (s, e) => weights.Add(e.Weight);
                scale.ButtonPressed += (s, e) => buttons.Add(e.PressedButton);
                await scale.ConnectAsync(timeoutInSeconds: 5);
                // The pan already holds 30 g before the target is set.
                balance.Operate("weight 30");

                await scale.SetWeightAsync(5);

                // Tared at 30 g, the target of 5 g more is the balance's preset tare: it shows -5 g.
                Assert.True(weights.TryTake(out double weight, Timeout));
                Assert.Equal(-5.0, weight);
                // Adding the 5 g target (30 + 5 = 35 g) brings the reading to 0.
                balance.Operate("weight 35");
                Assert.True(weights.TryTake(out weight, Timeout));
                Assert.Equal(0.0, weight);
                // Key 4 on the balance must arrive as ScaleButton.Tare.
                balance.Operate("key 4");
                Assert.True(buttons.TryTake(out ScaleButton button, Timeout));
                Assert.Equal(ScaleButton.Tare, button);

                await scale.DisconnectAsync();
                Assert.False(scale.Connected);
            }
        }
    }
}
