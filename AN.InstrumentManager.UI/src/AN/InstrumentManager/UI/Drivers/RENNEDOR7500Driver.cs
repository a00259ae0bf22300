/*
 * Manages one serial-port scale. The constructor tries to connect at once, using the saved COM
 * port. Usb_DeviceAdded wraps a RENNEDOR7500Scale in a PMAV7500Instrument, lists it if its serial
 * number is new, and reports it through OnConnectionChanged, which also sets ActiveInstrument.
 * Usb_DeviceRemoved drops the active instrument and reports a null one. Adding and removing run
 * under a static lock shared by every instance of this driver. Worklist calls are not supported
 * and throw.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.EventArgs;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.Instruments;
using RENNEDOR.V7500.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Settings = AN.InstrumentManager.UI.Properties.Settings;

namespace AN.InstrumentManager.UI.Drivers
{
	public class RENNEDOR7500Driver : IInstrumentDriver, IDisposable
	{
		#region Attributes
		/// <summary>
		/// Static, so all instances of this driver take turns adding and removing devices under the
		/// same lock.
		/// </summary>
		private static readonly object LockObject = new object();
		#endregion

		#region Constructor
		public RENNEDOR7500Driver()
		{
			this.Instruments = new List<IInstrument>();
			// Runs with no identifier, so the saved RENNEDOR_ComPort is used; the constructor
			// blocks while failed attempts sleep and retry.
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

		public string DisplayName => "Sartorius RENNEDOR (Serial)";

		public InstrumentType InstrumentType => InstrumentType.RENNEDOR7500Scale;

		public string ImageName => "RENNEDOR7500Scale";

		public int GetInstruments()
		{
			// Counts at most one instrument: 1 only when an active instrument exists and reports
			// connected, whatever Instruments holds.
			return (this.ActiveInstrument != null && this.ActiveInstrument.IsConnected) ? 1 : 0;
		}

		public void SetActiveInstrument(string instrumentId)
		{
			LogHelper.LogInfo("[rennedor7500Driver] <SetActiveInstrument>", "start");
			// Yields null when no Id matches, including a null instrumentId; OnConnectionChanged
			// relies on this to clear the active instrument.
			this.ActiveInstrument = this.Instruments.FirstOrDefault(x => x.Id == instrumentId);
			LogHelper.LogInfo("[rennedor7500Driver] <SetActiveInstrument>", "finish");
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

		/// <summary>
		/// When a device is added to the driver stack.
		/// </summary>
		/// <param name="identifier"></param>		
		public void Usb_DeviceAdded(string identifier = null)
		{
			// Starts the retry counter at 0.
			Usb_DeviceAdded(identifier,0);
		}

		/// <summary>
		/// When a device is added to the driver stack.
		/// </summary>
		/// <param name="identifier"></param>	
		/// <param name="attempt"></param>	
		public void Usb_DeviceAdded(string identifier, int attempt)
		{
			LogHelper.LogInfo("[rennedor7500Driver] <Usb_DeviceAdded>", "start");
			lock (LockObject)
			{
				// A null or blank identifier falls back to the saved RENNEDOR_ComPort setting.
				if (string.IsNullOrWhiteSpace(identifier))
				{
					identifier = Settings.Default.RENNEDOR_ComPort;
				}
				this.PortIdentifier = identifier;
				PMAV7500Instrument instrument = null;
				try
				{
					instrument = new PMAV7500Instrument();
					instrument.Initialize(new RENNEDOR7500Scale(this.PortIdentifier));

					if (instrument.IsConnected)
					{
						LogHelper.LogInfo("[rennedor7500Driver] <Usb_DeviceAdded>", "RENNEDOR 7500 Scale connected");
						// Serial number is the duplicate key: a scale already listed is not added
						// again, and the new, unlisted instance is disposed in the finally block.
						var alreadyExists = Instruments.SingleOrDefault(i => i.SerialNumber == instrument.SerialNumber);
						if (alreadyExists == null)
						{
							LogHelper.LogInfo("[rennedor7500Driver] <Usb_DeviceAdded>", "RENNEDOR 7500 Scale added to list");
							Instruments.Add(instrument);
						}

						// Only when nothing is active: the last listed instrument is reported, and
						// OnConnectionChanged makes it active; if the scale was already listed,
						// that entry may not be this new instance.
						if (this.ActiveInstrument == null)
						{
							LogHelper.LogInfo("[rennedor7500Driver] <Usb_DeviceAdded>", "RENNEDOR 7500 Scale set as active");
							this.OnConnectionChanged(new ConnectionChangedEventArgs(Instruments.LastOrDefault(), true));
						}
					}
					else
					{
						// Disposed and nulled before any retry, so the finally block does not
						// dispose it a second time.
						instrument.Dispose();
						instrument = null;
						// Attempts 0, 1 and 2 each sleep 1 s and recurse, so a scale that never
						// connects is tried four times with about 3 s of sleep, all while holding
						// the lock.
						if (attempt < 3)
						{
							LogHelper.LogInfo("[rennedor7500Driver] <Usb_DeviceAdded>", "RENNEDOR 7500 Scale not connected, retrying {0}", attempt);
							Thread.Sleep(1000);
							Usb_DeviceAdded(identifier,attempt+1);
							// Skips this level's "finish" log; the nested call logs its own.
							return;
						}
						LogHelper.LogInfo("[rennedor7500Driver] <Usb_DeviceAdded>", "RENNEDOR 7500 Scale not connected, giving up");
					}
				}
				catch (Exception ex)
				{
					LogHelper.LogError("[rennedor7500Driver] <Usb_DeviceAdded>", ex, "error while initializing the instrument driver");
				}
				finally
				{
					// Disposes an instance that was created but not kept: a duplicate serial, or
					// one left behind when Initialize or a later step threw.
					if (instrument != null && !Instruments.Contains(instrument))
					{
						instrument.Dispose();
					}
				}
			}
			LogHelper.LogInfo("[rennedor7500Driver] <Usb_DeviceAdded>", "finish");
		}


		public System.Threading.Tasks.Task<bool> RenameInstrument(string instrumentId, string newName)
		{
			var instrument = Instruments.FirstOrDefault(i => i.Id == instrumentId);
			// Fails when no instrument has the id or the name cannot be saved; on success the
			// event is raised directly, without changing ActiveInstrument.
			if (instrument == null || !InstrumentNameHelper.SaveInstrumentName(instrument.SerialNumber, instrument.InstrumentType, newName))
			{
				return System.Threading.Tasks.Task.FromResult(false);
			}

			ConnectionChanged?.Invoke(this, new AN.InstrumentManager.Common.EventArgs.InstrumentEventArgs { Instrument = instrument, InstrumentDriver = this });
			return System.Threading.Tasks.Task.FromResult(true);
		}

		/// <summary>
		/// When a device is removed from the driver stack.
		/// </summary>
		public void Usb_DeviceRemoved()
		{
			LogHelper.LogInfo("[rennedor7500Driver] <Usb_DeviceRemoved>", "start");
			lock (LockObject)
			{
				try
				{
					// Matched by the active instrument's serial number; with no active instrument
					// the search is for a null serial.
					var device = Instruments.SingleOrDefault(i => i.SerialNumber == this.ActiveInstrument?.SerialNumber);
					if (device != null)
					{
						Instruments.Remove(device);
						(device as IDisposable)?.Dispose();
					}

					// Raised even when nothing was removed; the null instrument clears
					// ActiveInstrument through OnConnectionChanged.
					this.OnConnectionChanged(new ConnectionChangedEventArgs(null, false));
				}
				catch (Exception ex)
				{
					LogHelper.LogError("[rennedor7500Driver] <Usb_DeviceRemoved>", ex, "error while initializing the instrument driver");
				}
			}
			LogHelper.LogInfo("[rennedor7500Driver] <Usb_DeviceRemoved>", "finish");
		}

		private void OnConnectionChanged(ConnectionChangedEventArgs e)
		{
			LogHelper.LogInfo("[rennedor7500Driver] <OnConnectionChanged>", "start");
			// ActiveInstrument is updated before handlers run, so they already see the new value.
			this.SetActiveInstrument(e.Instrument?.Id);

			this.ConnectionChanged?.Invoke(this, new InstrumentEventArgs { Instrument = e.Instrument, InstrumentDriver = this });

			LogHelper.LogInfo("[rennedor7500Driver] <OnConnectionChanged>", "finish");
		}

		
		#endregion

	#region IDisposable Members

		protected virtual void Dispose(bool disposing)
		{
			if (!disposing) return;

			// Only the active instrument is disposed; any other entries in Instruments are left as
			// they are.
			PMAV7500Instrument rennedorV7500Instrument = this.ActiveInstrument as PMAV7500Instrument;

			rennedorV7500Instrument?.Dispose();
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
