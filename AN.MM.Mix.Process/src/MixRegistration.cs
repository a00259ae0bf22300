/*
 * Drives the pouring of a mix one layer and one component at a time over a shared MixLog.
 * QueueLayer or Resume sets the current layer number. UpdateToner then records pours, GetMixStatus
 * reports the pour check and the actions allowed next, and NextToner, Skip or Recalculate move
 * through the components. CompleteLayer closes a layer and CompleteMix derives the mix state.
 * While the current layer is Paused, the pour and navigation methods change nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace AN.MM.Mix.Process
{
    public class MixRegistration
	{
		/// <summary>
		/// Relative tolerance used by CheckPoureStatus: a pour more than 5% away from its desired
		/// amount counts as over or under.
		/// </summary>
		public const double ErrorMargin = 0.05;

		private readonly MixLog _log;
		private readonly Stopwatch _sw;
		/// <summary>
		/// Starts at 0, so until QueueLayer or Resume sets it, CurrentLayer is the layer numbered
		/// 0, or null if no layer has that number.
		/// </summary>
		private int _currentLayerNumber;

		public  MixLayer CurrentLayer {
			get => _log.Layers.FirstOrDefault(x => x.Number == _currentLayerNumber);
			// Replaces the log's layer with the same Number and makes it current; a null value or
			// a number absent from the log is ignored.
			set
			{
				if(value != null)
				{
					var index = _log.Layers.FindIndex(delegate (MixLayer l) { return l.Number == value.Number; });

					if (index >= 0)
					{
						_log.Layers[index] = value;
						this._currentLayerNumber = value.Number;
					}
				}
			}
		}

		public MixRegistration(MixLog log)
		{
			_sw = Stopwatch.StartNew();
			_log = log;
		}

		/// <summary>
		/// value is the deviation from the desired amount, not a total: desired 100 with value -3
		/// stores Poured 97.
		/// </summary>
		public MixStatus UpdateToner(double value)
		{
			if (CurrentLayer.State != MixLayerState.Paused)
			{
				var comp = CurrentLayer.GetSelectedMixComponent();
				comp.Poured = comp.DesiredAmount + value;
			}

			return GetMixStatus();
		}

		public MixStatus GetMixStatus()
		{
			var comp = CurrentLayer.GetSelectedMixComponent();
			var status = new MixStatus
			{
				PourStatus = CheckPoureStatus(comp),
				Percentage = (int)Math.Round((comp.Poured / comp.DesiredAmount) * 100),
				Poured = comp.Poured,
				State = CurrentLayer.State
			};

			// Next and Finish exclude each other: Next appears before the last component and
			// Finish on the last, and neither appears while paused.
			if(CurrentLayer.SelectedComponentIndex < (CurrentLayer.Components.Count - 1) && status.State != MixLayerState.Paused)
            {
				status.MixActions.Add(MixActions.Next);
			}

			if (CurrentLayer.SelectedComponentIndex == (CurrentLayer.Components.Count - 1) && status.State != MixLayerState.Paused)
            {
				status.MixActions.Add(MixActions.Finish);
			}

			// Skip is offered only for an under-pour on a component that is not the last.
			if (CurrentLayer.SelectedComponentIndex < (CurrentLayer.Components.Count - 1) && status.PourStatus == PourStatus.UnderPour && status.State != MixLayerState.Paused)
            {
				status.MixActions.Add(MixActions.Skip);
            }

			if(comp.Poured > 0)
            {
				var otherComponentIsPoured = CurrentLayer.Components.Any(t => t.Poured > 0 && CurrentLayer.Components.IndexOf(t) != 0);

				// Recalculate is offered for any over-pour, even while paused. For an under-pour
				// it is offered only on the first component, before any later component has been
				// poured.
				if (status.PourStatus == PourStatus.OverPour || 
					(status.PourStatus == PourStatus.UnderPour && status.State != MixLayerState.Paused && CurrentLayer.SelectedComponentIndex == 0 && !otherComponentIsPoured))
						status.MixActions.Add(MixActions.Recalculate);
			}

			// Every status ends with Pause or Resume, chosen by the layer state, followed by
			// Cancel.
			status.MixActions.Add(status.State == MixLayerState.Paused ? MixActions.Resume : MixActions.Pause);
			status.MixActions.Add(MixActions.Cancel);

			return status;
		}

		/// <summary>
		/// Moves on recursively while a component's Poured exactly equals its DesiredAmount. An
		/// index at or past the end leaves the selection as it was, so after the last component it
		/// stays on the last one.
		/// </summary>
		private void SelectedFirstAvailableToner(int index)
		{
			if(index < CurrentLayer.Components.Count)
			{
				CurrentLayer.SelectedComponentIndex = index;
				var component = CurrentLayer.Components[index];
				if(component.DesiredAmount == component.Poured)
				{
					SelectedFirstAvailableToner(index + 1);
				}
			}
		}

		/// <summary>
		/// A completed layer keeps its state, but the log is still marked Paused and the pause
		/// counter still grows.
		/// </summary>
		public MixStatus Pause()
		{
			if(CurrentLayer.State != MixLayerState.Completed)
				CurrentLayer.State = MixLayerState.Paused;

			_log.State = MixState.Paused;
			_log.TotalPaused += 1;

			return GetMixStatus();
		}

		public MixStatus Queue()
		{
			_log.State = MixState.Queued;

			return GetMixStatus();
		}

		/// <summary>
		/// Switches the current layer before reading it, so layerNumber must exist in the log; a
		/// completed layer is not re-queued.
		/// </summary>
		public MixLayer QueueLayer(int layerNumber)
		{
			_currentLayerNumber = layerNumber;

			if (CurrentLayer.State != MixLayerState.Completed)
				CurrentLayer.State = MixLayerState.Queued;

			return CurrentLayer;
		}
		
		/// <summary>
		/// Only a Paused layer returns to InComplete; other layer states are left as they are.
		/// </summary>
		public MixStatus Resume(int layerNumber)
		{
			_log.State = MixState.InComplete;
			_currentLayerNumber = layerNumber;

			if (CurrentLayer.State == MixLayerState.Paused)
				CurrentLayer.State = MixLayerState.InComplete;

			return GetMixStatus();
		}

		/// <summary>
		/// Registers the selected component's over- or under-pour, refreshes the layer total, then
		/// advances past components already poured exactly.
		/// </summary>
		public MixLayer NextToner()
		{
			if(CurrentLayer.State != MixLayerState.Paused)
            {
				var comp = CurrentLayer.GetSelectedMixComponent();
				_log.RegisterOverOrUnderPour(CheckPoureStatus(comp));
				CurrentLayer.RecalculateActualAmount();

				SelectedFirstAvailableToner(CurrentLayer.SelectedComponentIndex + 1);
			}

			return CurrentLayer;
		}

		public MixLayer Recalculate()
		{
			if (CurrentLayer.State != MixLayerState.Paused)
			{
				MixComponent comp = CurrentLayer.GetSelectedMixComponent();

				_log.RegisterOverOrUnderPour(CheckPoureStatus(comp));
				_log.RegisterRecalculation();

				// Example: desired 100 and poured 110 give a ratio of 1.1, so a component wanting
				// 40 becomes 44.0. The first component's new desired amount, 110.0, equals its
				// pour, letting SelectedFirstAvailableToner(0) move past it.
				var ratio = comp.Poured / comp.DesiredAmount;

				CurrentLayer.RecalculateActualAmount();

				foreach (var component in CurrentLayer.Components)
				{
					component.DesiredAmount = Math.Round(component.DesiredAmount * ratio, 1);
				}

				SelectedFirstAvailableToner(0);
			}

			return CurrentLayer;
		}

		/// <summary>
		/// The skip is counted, then handled by NextToner, which also registers the component's
		/// pour status.
		/// </summary>
		public MixLayer Skip()
		{
			if(CurrentLayer.State != MixLayerState.Paused)
			{
				_log.RegisterSkip();

				NextToner();
			}

			return CurrentLayer;
		}

		/// <summary>
		/// With desired 100, a pour of 94 is UnderPour, 106 is OverPour and 100 is Correct.
		/// </summary>
		private PourStatus CheckPoureStatus(MixComponent component)
		{
			if(component.DesiredAmount * (1 + ErrorMargin) < component.Poured)
			{
				return PourStatus.OverPour;
			}
			else if(component.DesiredAmount * (1 - ErrorMargin) > component.Poured)
			{
				return PourStatus.UnderPour;
			}
			return PourStatus.Correct;
		}

		/// <summary>
		/// Does nothing while paused. Otherwise it checks the selected component's pour, then
		/// closes the layer as Cancelled or Completed.
		/// </summary>
		public MixLayer CompleteLayer(bool cancelled)
		{
			if(CurrentLayer.State != MixLayerState.Paused)
            {
				var cumulativePoured = 0.0;
				MixComponent comp;

                // Running totals in list order: pours of 10, 20 and 5 give CumulativePoured values
                // of 10, 30 and 35.
                foreach (var component in CurrentLayer.Components)
                {
					cumulativePoured += component.Poured;
					component.CumulativePoured = cumulativePoured;
                }

                comp = CurrentLayer.GetSelectedMixComponent();
                
				_log.RegisterOverOrUnderPour(CheckPoureStatus(comp));
				CurrentLayer.RecalculateActualAmount();
				CurrentLayer.State = cancelled ? MixLayerState.Cancelled : MixLayerState.Completed;
			}

			return CurrentLayer;
		}

		/// <summary>
		/// UpdateState is skipped while the current layer is paused, so the log keeps whatever
		/// state it had; the log is returned either way.
		/// </summary>
		public MixLog CompleteMix()
		{
			if (CurrentLayer.State != MixLayerState.Paused)
			{
				_log.UpdateState();
			}

			return _log;
		}

		public MixLog GetMixLog()
		{
			return _log;
		}
	}

    /// <summary>
    /// Result of GetMixStatus, whose MixActions list starts empty and is filled with the actions
    /// allowed next.
    /// </summary>
    public class MixStatus
    {
        public int Percentage { get; set; }
        public double Poured { get; set; }
        public PourStatus PourStatus { get; set; }
        public List<MixActions> MixActions { get; set; }
        public MixLayerState State { get; set; }

        public MixStatus()
        {
            MixActions = new List<MixActions>();
        }
    }

    public enum PourStatus
    {
        UnderPour = 0,
        Correct = 1,
        OverPour = 2
    }

    public enum MixLayerState
    {
        InComplete = 0,
        Paused = 1,
        Completed = 2,
        Cancelled = 3,
        Queued = 4
    }

}
