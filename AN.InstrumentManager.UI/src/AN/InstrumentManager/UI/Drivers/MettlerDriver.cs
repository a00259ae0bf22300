/*
 * Drives one Mettler scale on a serial port as an instrument driver. Construction runs the same
 * detection as a device-added notice: it opens the given port or the one saved in settings,
 * retries while the scale is silent, lists the scale once per serial number and makes the first
 * one active. Removal drops the active scale and reports no instrument. Detection and removal hold
 * a static lock, and OnConnectionChanged sets the active instrument before raising
 * ConnectionChanged.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.EventArgs;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.Instruments;
using Mettler.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Settings = AN.InstrumentManager.UI.Properties.Settings;

namespace AN.InstrumentManager.UI.Drivers
{
	/// <summary>
	/// The older driver of the Mettler serial scale (Mettler.Driver) for the legacy scale hubs, built like
	/// RENNEDOR7500Driver.
	/// </summary>
	public class MettlerDriver : IInstrumentDriver, IDisposable
	{
		#region Attributes
		/// <summary>
		/// Static, so every MettlerDriver instance shares it. Monitor is reentrant, which lets the
		/// retry recurse while the lock is held.
		/// </summary>
		private static readonly object LockObject = new object();
		#endregion

		#region Constructor
		public MettlerDriver()
		{
			this.Instruments = new List<IInstrument>();
			// Detection runs inside the constructor, so creating the driver blocks through the
			// retries, over three seconds, when no scale answers.
			this.Usb_DeviceAdded();
		}
		#endregion

		#region Events
		public event EventHandler<InstrumentEventArgs> ConnectionChanged;
		#endregion

		#region IInstrumentDriver Members
		public ConnectionStateError ConnectionStateError { get; set; }

		public IList<IInstrument> Instruments { get; set; }

		public IInstrument ActiveInstrument { get; private set; }

		public string DisplayName => "Mettler Toledo (Serial)";

		public InstrumentType InstrumentType => InstrumentType.MettlerBBA;

		public string ImageName => "MettlerScale";

		public int GetInstruments()
		{
			// One when the active scale is connected, otherwise zero; other entries in Instruments
			// are not counted.
			return (this.ActiveInstrument != null && this.ActiveInstrument.IsConnected) ? 1 : 0;
		}

		public void SetActiveInstrument(string instrumentId)
		{
			LogHelper.LogInfo("[mettlerDriver] <SetActiveInstrument>", "start");
			// An id that no instrument has leaves ActiveInstrument null.
			this.ActiveInstrument = this.Instruments.FirstOrDefault(x => x.Id == instrumentId);
			LogHelper.LogInfo("[mettlerDriver] <SetActiveInstrument>", "finish");
		}

		public Worklist GetWorklist()
		{
			// The three worklist members always throw NotSupportedException.
			throw new NotSupportedException("Mettler scales don't have work lists.");
		}

		public bool SetSynchronizeWorklistState(SyncState syncState)
		{
			throw new NotSupportedException("Mettler scales don't have work lists.");
		}

		public bool SetWorklist(Worklist worklist, bool cleanBeforeTransfer = true)
		{
			throw new NotSupportedException("Mettler scales don't have work lists.");
		}

		public string PortIdentifier { get; set; }

		public void Usb_DeviceAdded(string identifier = null)
		{
			Usb_DeviceAdded(identifier,0);
		}

		public void Usb_DeviceAdded(string identifier, int attempt)
		{
			LogHelper.LogInfo("[mettlerDriver] <Usb_DeviceAdded>", "start");
			lock (LockObject)
			{
				if (string.IsNullOrWhiteSpace(identifier))
				{
					// A blank identifier falls back to the port stored under RENNEDOR_ComPort in
					// settings.
					identifier = Settings.Default.RENNEDOR_ComPort;
				}
				this.PortIdentifier = identifier;
				try
				{
					MettlerInstrument instrument = new MettlerInstrument();
					instrument.Initialize(new MettlerScale(this.PortIdentifier));

					if (instrument.IsConnected)
					{
						LogHelper.LogInfo("[mettlerDriver] <Usb_DeviceAdded>", "Mettler scale connected");
						// Duplicates are found by serial number. SingleOrDefault throws if two
						// listed scales share one, and the catch below logs that.
						var alreadyExists = Instruments.SingleOrDefault(i => i.SerialNumber == instrument.SerialNumber);
						if (alreadyExists == null)
						{
							LogHelper.LogInfo("[mettlerDriver] <Usb_DeviceAdded>", "Mettler scale added to list");
							Instruments.Add(instrument);
						}

						if (this.ActiveInstrument == null)
						{
							LogHelper.LogInfo("[mettlerDriver] <Usb_DeviceAdded>", "Mettler scale set as active");
							// LastOrDefault takes the list's last entry, which is the new scale
							// when it was just appended.
							this.OnConnectionChanged(new ConnectionChangedEventArgs(Instruments.LastOrDefault(), true));
						}
					}
					else
					{
						// Attempts 0, 1 and 2 each retry after a one-second pause, so a silent
						// port is tried four times before giving up.
						if (attempt < 3)
						{
							LogHelper.LogInfo("[mettlerDriver] <Usb_DeviceAdded>", "Mettler scale not connected, retrying {0}", attempt);
							Thread.Sleep(1000);
							Usb_DeviceAdded(identifier,attempt+1);
							// The nested call logs "finish" itself, so returning here logs it only
							// once.
							return;
						}
						LogHelper.LogInfo("[mettlerDriver] <Usb_DeviceAdded>", "Mettler scale not connected, giving up");
					}
				}
				catch (Exception ex)
				{
					LogHelper.LogError("[mettlerDriver] <Usb_DeviceAdded>", ex, "error while initializing the instrument driver");
				}
			}
			LogHelper.LogInfo("[mettlerDriver] <Usb_DeviceAdded>", "finish");
		}


		public System.Threading.Tasks.Task<bool> RenameInstrument(string instrumentId, string newName)
		{
			var instrument = Instruments.FirstOrDefault(i => i.Id == instrumentId);
			// Returns false when the id is unknown or the name could not be saved. The name is
			// stored by serial number and instrument type.
			if (instrument == null || !InstrumentNameHelper.SaveInstrumentName(instrument.SerialNumber, instrument.InstrumentType, newName))
			{
				return System.Threading.Tasks.Task.FromResult(false);
			}

			// ConnectionChanged is reused to report the rename, carrying the same instrument.
			ConnectionChanged?.Invoke(this, new AN.InstrumentManager.Common.EventArgs.InstrumentEventArgs { Instrument = instrument, InstrumentDriver = this });
			return System.Threading.Tasks.Task.FromResult(true);
		}

		public void Usb_DeviceRemoved()
		{
			LogHelper.LogInfo("[mettlerDriver] <Usb_DeviceRemoved>", "start");
			lock (LockObject)
			{
				try
				{
					// Only the entry with the active scale's serial number is removed. With no
					// active scale, the lookup is for a null serial number.
					var device = Instruments.SingleOrDefault(i => i.SerialNumber == this.ActiveInstrument?.SerialNumber);
					if (device != null)
					{
						Instruments.Remove(device);
						(device as IDisposable)?.Dispose();
					}

					// Raised even when nothing was removed; passing a null instrument sends a null
					// Id to SetActiveInstrument.
					this.OnConnectionChanged(new ConnectionChangedEventArgs(null, false));
				}
				catch (Exception ex)
				{
					LogHelper.LogError("[mettlerDriver] <Usb_DeviceRemoved>", ex, "error while initializing the instrument driver");
				}
			}
			LogHelper.LogInfo("[mettlerDriver] <Usb_DeviceRemoved>", "finish");
		}

		private void OnConnectionChanged(ConnectionChangedEventArgs e)
		{
			LogHelper.LogInfo("[mettlerDriver] <OnConnectionChanged>", "start");
			// The active instrument is updated before listeners run, so handlers already see the
			// new one.
			this.SetActiveInstrument(e.Instrument?.Id);

			this.ConnectionChanged?.Invoke(this, new InstrumentEventArgs { Instrument = e.Instrument, InstrumentDriver = this });

			LogHelper.LogInfo("[mettlerDriver] <OnConnectionChanged>", "finish");
		}

		#endregion

	#region IDisposable Members

		protected virtual void Dispose(bool disposing)
		{
			// Only the active instrument is disposed, and only when it is a MettlerInstrument.
			if (!disposing) return;

			(this.ActiveInstrument as MettlerInstrument)?.Dispose();
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
