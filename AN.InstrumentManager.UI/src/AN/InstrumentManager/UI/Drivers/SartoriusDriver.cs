/*
 * Drives a serial-connected scale. On construction, and on each device-added call, it opens an
 * instrument on a COM port, keeps connected instruments in Instruments, and makes the newest one
 * active when none is active. Removing a device drops the active instrument. Both the add and
 * remove paths update ActiveInstrument before raising ConnectionChanged. Worklist calls are not
 * supported and throw, and a static lock serializes add and remove across all driver instances.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.EventArgs;

using AN.InstrumentManager.UI.Helpers;

using RENNEDOR.V7500.Driver;

using AN.InstrumentManager.UI.Instruments;

namespace AN.InstrumentManager.UI.Drivers
{
	public class SartoriusDriver : IInstrumentDriver, IDisposable
	{
		#region Private Fields

		/// <summary>
		/// Static, so adding and removing devices is serialized across every instance of this
		/// driver, not just per object.
		/// </summary>
		private static readonly object LockObject = new object();

		#endregion

		public SartoriusDriver()
		{
			Instruments = new List<IInstrument>();
			// Probes the port from settings right away, so a scale that is already attached shows
			// up without a device event.
			Usb_DeviceAdded();
		}

		#region Events

		public event EventHandler<InstrumentEventArgs> ConnectionChanged;

		#endregion

		#region Public Properties

		public ConnectionStateError ConnectionStateError { get; set; }
		public IList<IInstrument> Instruments { get; set; }
		public IInstrument ActiveInstrument { get; private set; }

		public string DisplayName => "Sartorius RENNEDOR (Serial)";

		public InstrumentType InstrumentType => InstrumentType.Sartorius;

		public string ImageName => "RENNEDOR7500Scale";

		#endregion

		#region Public Methods
		/// <summary>
		/// Returns 1 only when an active instrument exists and reports that it is connected,
		/// otherwise 0.
		/// </summary>
		public int GetInstruments()
		{
			if (ActiveInstrument != null)
			{
				if (ActiveInstrument.IsConnected)
					return 1;
			}
			return 0;
		}

		public void SetActiveInstrument(string instrumentId)
		{
			LogHelper.LogInfo("[sartoriusDriver] <SetActiveInstrument>", "start");
			ActiveInstrument = Instruments.FirstOrDefault(x => x.Id == instrumentId);
			LogHelper.LogInfo("[sartoriusDriver] <SetActiveInstrument>", "finish");
		}

		public Worklist GetWorklist()
		{
			throw new NotSupportedException("RENNEDOR 7500 Scales don't have work lists.");
		}

		public bool SetSynchronizeWorklistState(SyncState syncState)
		{
			throw new NotSupportedException("RENNEDOR 7500 Scales don't have work lists.");
		}

		public bool SetWorklist(Worklist worklist, bool cleanBeforeTransfer = true)
		{
			throw new NotSupportedException("RENNEDOR 7500 Scales don't have work lists.");
		}

		public string PortIdentifier { get; set; }

		public void Usb_DeviceAdded(string identifier = null)
		{
			LogHelper.LogInfo("[sartoriusDriver] <Usb_DeviceAdded>", "start");

			lock (LockObject)
			{
				if (string.IsNullOrWhiteSpace(identifier))
				{ 
					// A null or blank identifier, as the constructor passes, falls back to the
					// configured COM port.
					identifier = Properties.Settings.Default.RENNEDOR_ComPort;
				}

				PortIdentifier = identifier;

				SartoriusInstrument instrument = null;
				try
				{
					instrument = new SartoriusInstrument();
					instrument.Initialize(new RENNEDOR7500Scale(PortIdentifier));

					if (instrument.IsConnected)
					{
						// SingleOrDefault throws if two listed instruments share this serial
						// number, and the catch below logs that.
						var prevSameInstrument = Instruments.SingleOrDefault(i => i.SerialNumber == instrument.SerialNumber);

						if (prevSameInstrument == null)
						{
							Instruments.Add(instrument);
							// Clearing the local hands ownership to the list. The finally block
							// then disposes only an instance that was not kept: one that failed to
							// connect, duplicated a known serial number, or threw.
							instrument = null;
						}

						if (ActiveInstrument == null)
						{
							// This runs only when nothing is active yet, and the event then
							// activates the last instrument in the list.
							OnConnectionChanged(new ConnectionChangedEventArgs(Instruments.LastOrDefault(), true));
						}
					}
				}
				catch (Exception e)
				{
					LogHelper.LogError("[sartoriusDriver] <Usb_DeviceAdded>", e, "error while initializing the instrument driver");
				}
				finally
				{
					instrument?.Dispose();
				}
			}

			LogHelper.LogInfo("[sartoriusDriver] <Usb_DeviceAdded>", "finish");
		}


		public System.Threading.Tasks.Task<bool> RenameInstrument(string instrumentId, string newName)
		{
			var instrument = Instruments.FirstOrDefault(i => i.Id == instrumentId);
			if (instrument == null || !InstrumentNameHelper.SaveInstrumentName(instrument.SerialNumber, instrument.InstrumentType, newName))
			{
				return System.Threading.Tasks.Task.FromResult(false);
			}

			// Raised directly rather than through OnConnectionChanged, so ActiveInstrument stays
			// unchanged.
			ConnectionChanged?.Invoke(this, new AN.InstrumentManager.Common.EventArgs.InstrumentEventArgs { Instrument = instrument, InstrumentDriver = this });
			return System.Threading.Tasks.Task.FromResult(true);
		}

		public void Usb_DeviceRemoved()
		{
			LogHelper.LogInfo("[sartoriusDriver] <Usb_DeviceRemoved>", "start");
			lock (LockObject)
			{
				try
				{
					// Matches by the active instrument's serial number, and with no active
					// instrument the comparison is against null.
					var instrumentToRemove = Instruments.SingleOrDefault(i => i.SerialNumber == ActiveInstrument?.SerialNumber);
					if (instrumentToRemove != null)
					{
						Instruments.Remove(instrumentToRemove);
						(instrumentToRemove as SartoriusInstrument)?.Dispose();
					}
					// Raised even when nothing was removed, and passing null makes
					// SetActiveInstrument look up a null id.
					OnConnectionChanged(new ConnectionChangedEventArgs(null, false));
				}
				catch (Exception e)
				{
					LogHelper.LogError("[sartoriusDriver] <Usb_DeviceRemoved>", e, "error while deinitializing the instrument driver");
				}
			}

			LogHelper.LogInfo("[sartoriusDriver] <Usb_DeviceRemoved>", "finish");
		}

		#endregion

		#region Private Methods

		private void OnConnectionChanged(ConnectionChangedEventArgs e)
		{
			LogHelper.LogInfo("[sartoriusDriver] <OnConnectionChanged>", "start");
			// ActiveInstrument is updated before listeners are notified, so handlers already see
			// the new active instrument.
			SetActiveInstrument(e.Instrument?.Id);
			ConnectionChanged?.Invoke(this, new InstrumentEventArgs { Instrument = e.Instrument, InstrumentDriver = this });
			LogHelper.LogInfo("[sartoriusDriver] <OnConnectionChanged>", "finish");
		}
		#endregion


		#region IDisposable Members

		protected virtual void Dispose(bool disposing)
		{
			// Only the active instrument is disposed here, and only if it is a
			// SartoriusInstrument.
			if (disposing)
			{
				(ActiveInstrument as SartoriusInstrument)?.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		#endregion
	}
}
