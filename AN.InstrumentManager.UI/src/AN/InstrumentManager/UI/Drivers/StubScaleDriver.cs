using System;
using System.Collections.Generic;
using System.Linq;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.Instruments;

namespace AN.InstrumentManager.UI.Drivers
{
	/// <summary>
	/// Driver shell that exposes stub scale instruments to the broader application.
	/// </summary>
	public class StubScaleDriver : IInstrumentDriver
	{
		/// <summary>
		/// Holds the instrument that SetWeight, DisplayName and ActiveInstrument act on; the
		/// constructor puts this same object into Instruments.
		/// </summary>
		private StubScaleInstrument _activeInstrument;

		/// <summary>
		/// Initializes a new instance of the <see cref="StubScaleDriver"/> class.
		/// </summary>
		public StubScaleDriver()
		{
			_activeInstrument = new StubScaleInstrument();
			// The list holds the same reference as _activeInstrument, so SetActiveInstrument can
			// find it again by its Id.
			Instruments = new List<IInstrument> { _activeInstrument };
		}

		/// <summary>
		/// Sets the weight value for the active instrument.
		/// </summary>
		/// <param name="value">The weight value.</param>
		public void SetWeight(double value)
		{
			LogHelper.LogInfo("[stubScaleDriver] <SetWeight>", "start");
			_activeInstrument.SetWeight(value);
			LogHelper.LogInfo("[stubScaleDriver] <SetWeight>", "finish");
		}

		#region IEZPaintIMDriver

		/// <summary>
		/// Gets the instrument that is currently selected.
		/// </summary>
		public IInstrument ActiveInstrument
		{
			get { return _activeInstrument; }
		}

		/// <summary>
		/// Gets or sets the list of instruments for this driver.
		/// </summary>
		public IList<IInstrument> Instruments { get; set; }

		/// <summary>
		/// Gets the name of this driver to display on the UI.
		/// </summary>
		public string DisplayName
		{
			get { return _activeInstrument.Name; }
		}

		/// <summary>
		/// Gets the Instrument Type.
		/// </summary>
		public InstrumentType InstrumentType
		{
			get { return InstrumentType.Stub; }
		}

		/// <summary>
		/// Gets the name of the image file.
		/// </summary>
		public string ImageName
		{
			get { return "RENNEDOR7500Scale"; }
		}

		/// <summary>
		/// Gets or sets the connection state error.
		/// </summary>
		public ConnectionStateError ConnectionStateError { get; set; }

		/// <summary>
		/// Returns the number of connected stub instruments.
		/// </summary>
		public int GetInstruments()
		{
			// The count is only ever 1 or 0, because there is a single stub and it counts only
			// while it reports IsConnected.
			if (_activeInstrument != null && _activeInstrument.IsConnected)
			{
				return 1;
			}

			return 0;
		}

		/// <summary>
		/// Stub scales do not have a worklist; this passthrough exists to satisfy the interface.
		/// </summary>
		public Worklist GetWorklist()
		{
			// Callers that reach any worklist member get NotSupportedException rather than an
			// empty result.
			throw new NotSupportedException("Stub scales do not support worklists.");
		}

		/// <summary>
		/// Sets the active instrument for the AUP.
		/// </summary>
		/// <param name="instrumentId">The active instrument Id value.</param>
		public void SetActiveInstrument(string instrumentId)
		{
			LogHelper.LogInfo("[stubScaleDriver] <SetActiveInstrument>", "start");
			// The match is cast to StubScaleInstrument, so an Id with no match, or a match of
			// another instrument type, leaves this field null.
			_activeInstrument = Instruments.FirstOrDefault(x => x.Id == instrumentId) as StubScaleInstrument;
			LogHelper.LogInfo("[stubScaleDriver] <SetActiveInstrument>", "finish");
		}

		/// <summary>
		/// Stub scales do not support worklists.
		/// </summary>
		public bool SetSynchronizeWorklistState(SyncState syncState)
		{
			throw new NotSupportedException("Stub scales do not support worklists.");
		}

		/// <summary>
		/// Stub scales do not support worklists.
		/// </summary>
		public bool SetWorklist(Worklist worklist, bool cleanBeforeTransfer = true)
		{
			throw new NotSupportedException("Stub scales do not support worklists.");
		}

		/// <summary>
		/// Gets or sets the USB port identifier.
		/// </summary>
		public string PortIdentifier { get; set; }

		/// <summary>
		/// Handles USB device addition (no-op for stub).
		/// </summary>
		public void Usb_DeviceAdded(string identifier = null)
		{
			// No operation needed for stub
		}


		public event System.EventHandler<AN.InstrumentManager.Common.EventArgs.InstrumentEventArgs> ConnectionChanged;

		public System.Threading.Tasks.Task<bool> RenameInstrument(string instrumentId, string newName)
		{
			var instrument = Instruments.FirstOrDefault(i => i.Id == instrumentId);
			if (instrument == null || !InstrumentNameHelper.SaveInstrumentName(instrument.SerialNumber, instrument.InstrumentType, newName))
			{
				return System.Threading.Tasks.Task.FromResult(false);
			}

			ConnectionChanged?.Invoke(this, new AN.InstrumentManager.Common.EventArgs.InstrumentEventArgs { Instrument = instrument, InstrumentDriver = this });
			return System.Threading.Tasks.Task.FromResult(true);
		}

		/// <summary>
		/// Handles USB device removal (no-op for stub).
		/// </summary>
		public void Usb_DeviceRemoved()
		{
			// No operation needed for stub
		}
		#endregion
	}
}
