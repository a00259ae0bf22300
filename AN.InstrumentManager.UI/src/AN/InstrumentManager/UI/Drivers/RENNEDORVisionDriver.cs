/*
 * Tracks network scales from two sources: store entries with a TCP address, loaded in the
 * constructor, and devices reported by the discovery service, filtered by manufacturer and model.
 * RegisterConnection wires each instrument to connect and disconnect handlers, which keep
 * ActiveInstrument up to date and raise ConnectionChanged. Discovered instruments are flagged
 * IsDiscovered, and only those are replaced on rediscovery or removed when lost; store-loaded ones
 * stay. The USB hooks do nothing, worklist calls throw, and Dispose unsubscribes from discovery.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.UI.DeviceDiscovery;
using AN.InstrumentManager.UI.DeviceDiscovery.Models;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.Instruments;
using AN.InstrumentManager.UI.Stores;
using AN.InstrumentManager.UI.Stores.Instrument.Actions;
using CommonEventArgs = AN.InstrumentManager.Common.EventArgs;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using AN.InstrumentManager.UI.Stores.Extensions;

namespace AN.InstrumentManager.UI.Drivers
{
	public class RENNEDORVisionDriver : IInstrumentDriver, IDisposable
	{
		public event EventHandler<CommonEventArgs.InstrumentEventArgs> ConnectionChanged;
		public IInstrument ActiveInstrument { get; set; }
		public string DisplayName => "Sartorius RENNEDOR Vision";
		public InstrumentType InstrumentType => InstrumentType.RENNEDORVisionScale;
		public string ImageName => "RENNEDORVisionScale";
		public ConnectionStateError ConnectionStateError { get; set; }
		public IList<IInstrument> Instruments { get; set; } = new List<IInstrument>();
		/// <summary>
		/// Resolved from the SimpleIoc container while the driver is constructed, so IStoreManager
		/// must already be registered.
		/// </summary>
		private readonly IStoreManager _storeManager =
			SimpleIoc.Default.GetInstance<IStoreManager>();


		public RENNEDORVisionDriver()
		{
			// Each store entry becomes an instrument whose id is the entry's Id as text; entries
			// with a null TcpAddress are skipped.
			var rennedorVisionInstruments = _storeManager.GetStore().InstrumentStore.GetRennedorVisionInstruments();
			foreach (var instrument in rennedorVisionInstruments)
			{
				if (instrument.TcpAddress == null) continue;
				var visionInstrument = new RENNEDORVisionInstrument(instrument.Id.ToString(), instrument.Name,
					instrument.TcpAddress);
				RegisterConnection(visionInstrument);
			}

			// Runs after the store-loaded instruments are registered.
			SetupDeviceDiscovery();
		}

		private void SetupDeviceDiscovery()
		{
			var discoveryService = SimpleIoc.Default.GetInstance<IDiscoveryService>();

			// Devices found before this driver existed are replayed first, then later ones arrive
			// through the event.
			foreach (var foundDevice in discoveryService.GetPreviousFoundDevices())
			{
				ProcessDiscoveredDevice(foundDevice);
			}

			discoveryService.NewDeviceDiscovered += ProcessDiscoveredDevice;
			discoveryService.DeviceLost += ProcessLostDevice;
		}

		private void ProcessDiscoveredDevice(DeviceAbstraction device)
		{
			// Manufacturer and model must both match, ignoring case; a null value fails the check.
			if (device.DeviceManufacturer?.Equals("sartorius", StringComparison.OrdinalIgnoreCase) != true ||
		    	device.DeviceModelName?.Equals("RENNEDOR.Vision", StringComparison.OrdinalIgnoreCase) != true)
				return;

			var rennedorVisionInstruments = _storeManager.GetStore().InstrumentStore.GetRennedorVisionInstruments();
			// A device whose host equals a stored TcpAddress is left alone, since the constructor
			// already registered that entry.
			if (rennedorVisionInstruments.Any(x => x.TcpAddress == device.UrlBase.DnsSafeHost))
				return;

			// Reuse the saved name for this serial number. Otherwise build one, e.g. serial 12345
			// gives "RENNEDOR.Vision-12345", and save it to the store.
			var name = rennedorVisionInstruments.FirstOrDefault(x => x.SerialNumber == device.DeviceSerialNumber)?.Name;
			if (name == null)
			{
				name = $"RENNEDOR.Vision-{device.DeviceSerialNumber}";
				_storeManager.Dispatch(new AddDiscoveredRennedorConnectionAction(name, device.DeviceSerialNumber));
			}

			// If an instrument with this serial is already listed, a store-loaded one is kept and
			// an earlier discovered one is replaced.
			if (this.Instruments.FirstOrDefault(x => x.SerialNumber == device.DeviceSerialNumber) is RENNEDORVisionInstrument existing)
			{
				if (!existing.IsDiscovered)
					return;

				this.DeregisterConnection(existing);
			}

			// Discovered instruments use the device serial number as their id and the host name as
			// their address.
			var visionInstrument = new RENNEDORVisionInstrument(device.DeviceSerialNumber, name, device.UrlBase.DnsSafeHost) {IsDiscovered = true};
			this.RegisterConnection(visionInstrument);

			this.ConnectionChanged?.Invoke(this, new CommonEventArgs.InstrumentEventArgs { Instrument = visionInstrument, InstrumentDriver = this });
		}

		private void ProcessLostDevice(DeviceAbstraction device)
		{
			if (device.DeviceManufacturer?.Equals("sartorius", StringComparison.OrdinalIgnoreCase) != true ||
			    device.DeviceModelName?.Equals("RENNEDOR.Vision", StringComparison.OrdinalIgnoreCase) != true)
				return;

			// Lost devices only remove instruments that discovery added; a store-loaded match
			// stays listed.
			if (!(this.Instruments.FirstOrDefault(x => x.SerialNumber == device.DeviceSerialNumber) is RENNEDORVisionInstrument visionInstrument) ||
			    !visionInstrument.IsDiscovered)
				return;

			this.DeregisterConnection(visionInstrument);

			this.ConnectionChanged?.Invoke(this, new CommonEventArgs.InstrumentEventArgs { Instrument = visionInstrument, InstrumentDriver = this });
		}

		private void RegisterConnection(RENNEDORVisionInstrument visionInstrument)
		{
			visionInstrument.OnConnected += Instrument_OnConnected;
			visionInstrument.OnDisconnected += Instrument_OnDisconnected;
			// Handlers are attached before the status query, so a connect or disconnect it reports
			// reaches this driver.
			visionInstrument.GetScaleStatus();
			this.Instruments.Add(visionInstrument);
		}

		private void DeregisterConnection(RENNEDORVisionInstrument visionInstrument)
		{
			visionInstrument.OnConnected -= Instrument_OnConnected;
			visionInstrument.OnDisconnected -= Instrument_OnDisconnected;
			// The instrument is not disposed here; disposal happens in Instrument_OnDisconnected.
			this.Instruments.Remove(visionInstrument);
		}

		private void Instrument_OnDisconnected(object sender, EventArgs e)
		{
			LogHelper.LogInfo("[rennedorVisionDriver] <Instrument_OnDisconnected>", "start");
			(sender as RENNEDORVisionInstrument)?.Dispose();

			// Cleared only when the active instrument disconnects. GetInstruments picks a connected
			// one again later.
			if (this.ActiveInstrument == sender)
				this.ActiveInstrument = null;

			// Every disconnect raises the event with a null instrument, whichever instrument
			// dropped.
			this.ConnectionChanged?.Invoke(this, new CommonEventArgs.InstrumentEventArgs { Instrument = null, InstrumentDriver = this });

			LogHelper.LogInfo("[rennedorVisionDriver] <Instrument_OnDisconnected>", "finish");
		}

		private void Instrument_OnConnected(object sender, EventArgs e)
		{
			LogHelper.LogInfo("[rennedorVisionDriver] <Instrument_OnConnected>", "start");

			var instrument = sender as RENNEDORVisionInstrument;
			// Any instrument that connects becomes active and replaces the previous one.
			ActiveInstrument = instrument;
			var instrumentName = InstrumentNameHelper.GetInstrumentName(instrument.SerialNumber, InstrumentType.RENNEDORVisionScale);

			// A name saved earlier through RenameInstrument, keyed by serial and type, is written
			// to the store on connect and then cleared, so it is applied only once.
			if (!string.IsNullOrWhiteSpace(instrumentName))
			{
				_storeManager.Dispatch(new RenameRennedorConnectionAction(instrument.Id, instrumentName));
				InstrumentNameHelper.ClearInstrumentName(instrument.SerialNumber, InstrumentType.RENNEDORVisionScale);
			}

			this.ConnectionChanged?.Invoke(this, new CommonEventArgs.InstrumentEventArgs { Instrument = ActiveInstrument, InstrumentDriver = this });

			LogHelper.LogInfo("[rennedorVisionDriver] <Instrument_OnConnected>", "finish");
		}

		public void SetActiveInstrument(string instrumentId)
		{
			LogHelper.LogInfo("[rennedorVisionDriver] <SetActiveInstrument>", "start");

			this.ActiveInstrument = Instruments.FirstOrDefault(x => x.Id == instrumentId);

			LogHelper.LogInfo("[rennedorVisionDriver] <SetActiveInstrument>", "finish");
		}

		public int GetInstruments()
		{
			if (this.ActiveInstrument == null || !this.ActiveInstrument.IsConnected)
			{
				// Falls back to the first connected instrument, or to null when none is connected.
				ActiveInstrument = Instruments.FirstOrDefault(i => i.IsConnected);
			}
			// Unlike the serial driver, this counts every connected instrument, not just the
			// active one.
			return this.Instruments.Count(i => i.IsConnected);
		}

		public Worklist GetWorklist()
		{
			throw new NotSupportedException("RENNEDOR Vision Scales don't have work lists.");
		}

		public bool SetSynchronizeWorklistState(SyncState syncState)
		{
			throw new NotSupportedException("RENNEDOR Vision Scales don't have work lists.");
		}

		public bool SetWorklist(Worklist worklist, bool cleanBeforeTransfer = true)
		{
			throw new NotSupportedException("RENNEDOR Vision Scales don't have work lists.");
		}

		public string PortIdentifier { get; set; }

		/// <summary>
		/// Empty on purpose for this driver: instruments arrive from the store and the discovery
		/// service, not from USB events.
		/// </summary>
		void IInstrumentDriver.Usb_DeviceAdded(string identifier)
		{
		}


		public System.Threading.Tasks.Task<bool> RenameInstrument(string instrumentId, string newName)
		{
			var instrument = Instruments.FirstOrDefault(i => i.Id == instrumentId);
			// Fails when no instrument has the id or the name cannot be saved; the saved name
			// reaches the store when that instrument next connects.
			if (instrument == null || !InstrumentNameHelper.SaveInstrumentName(instrument.SerialNumber, instrument.InstrumentType, newName))
			{
				return System.Threading.Tasks.Task.FromResult(false);
			}

			ConnectionChanged?.Invoke(this, new AN.InstrumentManager.Common.EventArgs.InstrumentEventArgs { Instrument = instrument, InstrumentDriver = this });
			return System.Threading.Tasks.Task.FromResult(true);
		}

		void IInstrumentDriver.Usb_DeviceRemoved()
		{
		}

		#region IDisposable Support
		/// <summary>
		/// Makes Dispose idempotent, so the discovery handlers are removed only once.
		/// </summary>
		private bool disposedValue = false;

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					// Resolved again from the container rather than kept in a field.
					var discoveryService = SimpleIoc.Default.GetInstance<IDiscoveryService>();
					discoveryService.NewDeviceDiscovered -= ProcessDiscoveredDevice;
					// Only the discovery subscriptions are dropped; listed instruments and their
					// handlers are not disposed here.
					discoveryService.DeviceLost -= ProcessLostDevice;
				}
				disposedValue = true;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
