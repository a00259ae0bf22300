/*
 * Drives the stub scale through connect, target, weights and tares, collecting every
 * WeightReceived value.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AN.MM.Scale.Shared;
using Xunit;

namespace AN.InstrumentManager.Common.Tests
{
    public class StubScalePluginTests
    {
        [Fact]
        public async Task StubScale_ReportsWeightsRelativeToTheTarget()
        {
            var scale = new StubScalePlugin();
            var weights = new List<double>();
            scale.WeightReceived += (sender, e) => weights.Add(e.Weight);

            Assert.True(await scale.ConnectAsync());
            scale.SetDesiredAmount(50);
            scale.SetWeight(48);
            await scale.SetWeightAsync(50);
            // Taring the stub keeps the target as the reference.
            scale.Tare();
            await scale.TareAsync();
            scale.SetWeight(55);

            // Each weight minus the target 50: 48 gives -2, 50 gives 0, 55 gives 5; neither tare
            // raises an event.
            Assert.Equal(new[] { -2.0, 0.0, 5.0 }, weights);
        }
    }
}
