/*
 * Accumulates per-mix counters and the list of layers, and derives the overall mix state from the
 * layer states. MixRegistration bumps the counters as pours are checked, skipped, paused or
 * recalculated, and calls UpdateState when the mix is finished.
 */
using System.Collections.Generic;
using System.Linq;

namespace AN.MM.Mix.Process
{
    public class MixLog
	{
		public string Id { get; set; }
		public MixState State { get; set; }
		public string Description { get; set; }
		public int TotalUnderPours { get; set; }
		public int TotalOverPoors { get; set; }
		public int TotalRecalculations { get; set; }
		public int TotalSkips { get; set; }
		public int TotalPaused { get; set; }
		public List<MixLayer> Layers { get; set; }

		public MixLog()
		{
			Layers = new List<MixLayer>();
		}

		public void RegisterOverOrUnderPour(PourStatus status)
		{
			switch (status)
			{
				case PourStatus.UnderPour:
					RegisterUnderPour();
					break;
				case PourStatus.OverPour:
					RegisterOverPour();
					break;
				default:
					break;
			}
		}

		private void RegisterOverPour()
		{
			TotalOverPoors += 1;
		}

		private void RegisterUnderPour()
		{
			TotalUnderPours += 1;
		}

		/// <summary>
		/// Clearing the over- and under-pour tallies means they count only pours since the latest
		/// recalculation.
		/// </summary>
		public void RegisterRecalculation()
		{
			TotalOverPoors = 0;
			TotalUnderPours = 0;
			TotalRecalculations += 1;
		}

		public void RegisterSkip()
		{
			TotalSkips += 1;
		}

		/// <summary>
		/// Branches are tested in order. First comes every layer completed, which is also true for
		/// an empty list, then any layer cancelled. Last, a primer exists and the completed
		/// non-primer layers number one less than all layers, which with a single primer means only
		/// the primer is unfinished. That last case becomes CompletedWithoutPrimer if the primer
		/// has components, otherwise Completed.
		/// </summary>
		public void UpdateState()
		{
			var primer = Layers?.FirstOrDefault(x => x.IsPrimer);

			if (Layers.All(x => x.State == MixLayerState.Completed))
			{
				State = MixState.Completed;
			}
			else if (Layers.Any(x => x.State == MixLayerState.Cancelled))
			{
				State = MixState.Cancelled;
			}
			else if (primer != null && Layers.Count(x => !x.IsPrimer && x.State == MixLayerState.Completed) == Layers.Count() - 1)
			{
				var containsComponents = primer.Components != null && primer.Components.Any();
				State = containsComponents ? MixState.CompletedWithoutPrimer : MixState.Completed;
			}
			else
			{
				State = MixState.InComplete;
			}
		}
	}


    public enum MixState
    {
        InComplete = 0,
        Paused = 1,
        Completed = 2,
        Cancelled = 3,
        CompletedWithoutPrimer = 4,
        Queued = 5
    }

    public enum MixActions
    {
        Next = 0,
        Skip = 1,
        Pause = 2,
        Resume = 3,
        Recalculate = 4,
        Cancel = 5,
        Finish = 6
    }
}
