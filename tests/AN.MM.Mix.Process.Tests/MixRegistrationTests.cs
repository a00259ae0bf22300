/*
 * Steps MixRegistration through pouring a gram layer. Resume(1) opens layer 1, and UpdateToner
 * reports each pour as an offset from the selected component's desired amount. NextToner, Skip,
 * Pause and Recalculate move within the layer, CompleteLayer closes it, and CompleteMix then sets
 * the mix's final state and counters. Log builds a mix whose single layer has one component per
 * desired amount given, each with density 1.
 */
using System.Linq;
using AN.MM.Mix.Process;
using Xunit;

namespace AN.MM.Mix.Process.Tests
{
    public class MixRegistrationTests
    {
        private static MixLog Log(params double[] desired)
        {
            // Number 1 is the layer that each test opens with Resume(1).
            var layer = new MixLayer { Number = 1, UnitOfMeasure = (int)UnitOfMeasure.Gram };
            // Sequence numbers follow argument order, starting at 0.
            layer.Components.AddRange(desired.Select((d, i) => new MixComponent { SequenceNumber = i, DesiredAmount = d, Density = 1 }));
            var log = new MixLog { Id = "mix-1" };
            log.Layers.Add(layer);
            return log;
        }

        [Fact]
        public void LayerIsPouredComponentByComponentAndFinished()
        {
            var registration = new MixRegistration(Log(100, 50, 20));
            registration.Resume(1);

            var status = registration.UpdateToner(3);
            Assert.Equal(PourStatus.Correct, status.PourStatus);
            // Pouring 3 over the desired 100 gives 103 percent.
            Assert.Equal(103, status.Percentage);
            Assert.Equal(new[] { MixActions.Next, MixActions.Pause, MixActions.Cancel }, status.MixActions.ToArray());

            // NextToner moves to component 1, whose desired amount is 50.
            Assert.Equal(1, registration.NextToner().SelectedComponentIndex);
            // 40 poured of 50 is 20 percent short, so the pour is an UnderPour and Skip is
            // offered.
            status = registration.UpdateToner(-10);
            Assert.Equal(PourStatus.UnderPour, status.PourStatus);
            Assert.Contains(MixActions.Skip, status.MixActions);

            // Skip moves past the current component to index 2, the last one.
            Assert.Equal(2, registration.Skip().SelectedComponentIndex);
            status = registration.UpdateToner(0);
            // On the last component, Finish replaces Next.
            Assert.Contains(MixActions.Finish, status.MixActions);
            Assert.DoesNotContain(MixActions.Next, status.MixActions);

            var layer = registration.CompleteLayer(false);
            Assert.Equal(MixLayerState.Completed, layer.State);
            // The cumulative totals are 103, then 103 + 40 = 143, then 143 + 20 = 163; the 40
            // poured before the skip still counts.
            Assert.Equal(new[] { 103.0, 143.0, 163.0 }, layer.Components.Select(c => c.CumulativePoured));
            Assert.Equal(163, layer.PouredAmount, 9);

            var log = registration.CompleteMix();
            Assert.Equal(MixState.Completed, log.State);
            // The skip and the under-pour are each counted once; the 3 over stayed within
            // tolerance, so no over-pour is recorded.
            Assert.Equal(1, log.TotalSkips);
            Assert.Equal(1, log.TotalUnderPours);
            Assert.Equal(0, log.TotalOverPoors);
        }

        /// <summary>
        /// On a desired amount of 100, offsets of 5 and -5 are exactly 5 percent and are accepted,
        /// while 5.5 in either direction falls outside.
        /// </summary>
        [Theory]
        [InlineData(5, PourStatus.Correct)]
        [InlineData(5.5, PourStatus.OverPour)]
        [InlineData(-5, PourStatus.Correct)]
        [InlineData(-5.5, PourStatus.UnderPour)]
        public void PourWithinFivePercentIsAccepted(double offset, PourStatus expected)
        {
            var registration = new MixRegistration(Log(100, 50));
            registration.Resume(1);

            Assert.Equal(expected, registration.UpdateToner(offset).PourStatus);
        }

        [Fact]
        public void PausedLayerTakesNoPourUntilResumed()
        {
            var log = Log(100, 50);
            var registration = new MixRegistration(log);
            registration.Resume(1);
            // Half of the 100 is poured before pausing.
            registration.UpdateToner(-50);

            var status = registration.Pause();
            Assert.Equal(MixState.Paused, log.State);
            Assert.Equal(1, log.TotalPaused);
            Assert.Equal(new[] { MixActions.Resume, MixActions.Cancel }, status.MixActions.ToArray());
            // Ignored while paused: the selection stays on component 0, and its poured amount
            // stays at 50.
            registration.UpdateToner(0);
            Assert.Equal(0, registration.NextToner().SelectedComponentIndex);
            Assert.Equal(50, log.Layers[0].Components[0].Poured);

            // Resuming returns both the mix and the layer to InComplete.
            status = registration.Resume(1);
            Assert.Equal(MixState.InComplete, log.State);
            Assert.Equal(MixLayerState.InComplete, status.State);
            Assert.Contains(MixActions.Pause, status.MixActions);
        }

        [Fact]
        public void OverPourRecalculatesTheLayerByItsRatio()
        {
            var log = Log(100, 50, 20);
            var registration = new MixRegistration(log);
            registration.Resume(1);

            // 10 over 100 is 10 percent, past the 5 percent limit.
            var status = registration.UpdateToner(10);
            Assert.Equal(PourStatus.OverPour, status.PourStatus);
            Assert.Contains(MixActions.Recalculate, status.MixActions);

            var layer = registration.Recalculate();
            // Every desired amount is scaled by poured over desired, 110 / 100 = 1.1, so 100, 50
            // and 20 become 110, 55 and 22, and selection moves on to component 1.
            Assert.Equal(new[] { 110.0, 55.0, 22.0 }, layer.Components.Select(c => c.DesiredAmount));
            Assert.Equal(1, layer.SelectedComponentIndex);
            Assert.Equal(1, log.TotalRecalculations);
            // At this point the recalculated over-pour is not counted in TotalOverPoors.
            Assert.Equal(0, log.TotalOverPoors);
        }

        [Fact]
        public void UnderPourOffersRecalculateOnlyOnTheFirstComponent()
        {
            var registration = new MixRegistration(Log(100, 50));
            registration.Resume(1);
            // Pouring 20 short on the first component offers Recalculate.
            Assert.Contains(MixActions.Recalculate, registration.UpdateToner(-20).MixActions);

            registration.NextToner();
            // The same shortfall on the second component does not.
            Assert.DoesNotContain(MixActions.Recalculate, registration.UpdateToner(-20).MixActions);
        }

        [Fact]
        public void CancelledLayerCancelsTheMix()
        {
            var registration = new MixRegistration(Log(100, 50));
            registration.Resume(1);
            registration.UpdateToner(-100);

            // Completing the layer with true cancels it, and the mix then completes as Cancelled.
            Assert.Equal(MixLayerState.Cancelled, registration.CompleteLayer(true).State);
            Assert.Equal(MixState.Cancelled, registration.CompleteMix().State);
        }

        [Fact]
        public void MixWithAnUnpouredPrimerIsCompletedWithoutPrimer()
        {
            var log = Log(100);
            // A second layer marked as primer, which is never opened or poured.
            log.Layers.Add(new MixLayer { Number = 2, IsPrimer = true, Components = { new MixComponent { DesiredAmount = 30, Density = 1 } } });
            var registration = new MixRegistration(log);
            registration.Resume(1);
            registration.UpdateToner(0);
            registration.CompleteLayer(false);

            // Only layer 1 was completed, so CompleteMix returns CompletedWithoutPrimer.
            Assert.Equal(MixState.CompletedWithoutPrimer, registration.CompleteMix().State);
        }
    }
}
