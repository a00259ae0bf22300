/*
 * Keeps the instruments attached through the device SDK's DeviceManager, tracks the active one,
 * and reads and writes that instrument's worklist. Devices arrive through the constructor, the
 * manager's connection event or Usb_DeviceAdded, and leave through the event or Usb_DeviceRemoved.
 * AddDevice and RemoveDevice change the list and the active instrument under the same lock the
 * worklist calls take. They raise ConnectionChanged only after releasing it. Worklist calls need a
 * connected active instrument and throw otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AN.IM.Shared.Logger;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.EventArgs;
using AN.InstrumentManager.Common.Exceptions;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.InstrumentEngine.Instruments;
using SELROTEC.DDC.Fractal;
using SELROTEC.DDC.Fractal.Interfaces;

namespace AN.InstrumentManager.UI.InstrumentEngine.Drivers
{
    /// <summary>
    /// Engine driver of the Fractal spectrophotometers: lists the instruments the Fractal SDK has
    /// attached, follows them being plugged in and out, and reads and writes their worklists.
    /// </summary>
    public class FractalInstrumentDriver : IInstrumentDriver, IDisposable
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Guards Instruments and ActiveInstrument during adds and removes, and serializes worklist
        /// transfers with them.
        /// </summary>
        private readonly object _lockObject = new object();

        public FractalInstrumentDriver(ILogger logger)
        {
            _logger = logger;
            // The handler is subscribed before the initial scan, and AddDevice's duplicate check
            // keeps a device seen by both the event and the scan from being listed twice.
            DeviceManager.DeviceConnectionChanged += DeviceManagerOnDeviceConnectionChanged;

            foreach (var device in DeviceManager.GetDevices())
            {
                AddDevice(device);
            }
        }

        public event EventHandler<InstrumentEventArgs> ConnectionChanged;

        public string PortIdentifier { get; set; }

        public IInstrument ActiveInstrument { get; private set; }

        public IList<IInstrument> Instruments { get; } = new List<IInstrument>();

        public string DisplayName => "Fractal (USB)";

        public InstrumentType InstrumentType => InstrumentType.Fractal;

        public string ImageName => "Fractal";

        public ConnectionStateError ConnectionStateError { get; set; }

        public int GetInstruments()
        {
            // Counts only instruments still connected, which can be fewer than Instruments holds.
            return Instruments.Count(i => i.IsConnected);
        }

        public void SetActiveInstrument(string instrumentId)
        {
            // An unknown id sets the active instrument to null, after which the worklist calls
            // throw.
            ActiveInstrument = Instruments.FirstOrDefault(i => i.Id == instrumentId);
        }

        public Worklist GetWorklist()
        {
            lock (_lockObject)
            {
                var instrument = GetActiveFractalInstrument();
                _logger.LogInfo($"{InstrumentTypeHelper.GetNameString(InstrumentType)}: {instrument.SerialNumber}");

                var workList = ((ICanTransferWorkList)instrument.FractalDevice).GetWorkList();
                // The raw device worklist is mapped into a program Worklist named after the
                // instrument.
                return WorklistHelper.MapFractalInternal(workList, instrument.Name, instrument);
            }
        }

        public bool SetWorklist(Worklist worklist, bool cleanBeforeTransfer = true)
        {
            lock (_lockObject)
            {
                var instrument = GetActiveFractalInstrument();
                _logger.LogInfo($"{InstrumentTypeHelper.GetNameString(InstrumentType)}: {instrument.SerialNumber}");

                var device = (ICanTransferWorkList)instrument.FractalDevice;
                // The program worklist is mapped to the device format first. With cleaning on,
                // this mapped list alone replaces the instrument's worklist.
                var workList = WorklistHelper.MapInternal2AM3(worklist);

                // Without cleaning, the records are added to those on the instrument.
                if (!cleanBeforeTransfer)
                {
                    var current = device.GetWorkList();
                    foreach (var item in workList)
                    {
                        current.Add(item);
                    }

                    workList = current;
                }

                device.SetWorkList(workList);
                // Returns true whenever SetWorkList returns without throwing; exceptions from the
                // device reach the caller.
                return true;
            }
        }

        /// <summary>
        /// The Fractal instruments take a worklist at any time, so there is no transfer state to
        /// switch.
        /// </summary>
        public bool SetSynchronizeWorklistState(SyncState syncState)
        {
            return true;
        }

        public Task<bool> RenameInstrument(string instrumentId, string newName)
        {
            var instrument = Instruments.FirstOrDefault(i => i.Id == instrumentId);

            // The name is stored by serial number and type. An unknown id or a failed save returns
            // false and raises no event.
            if (instrument == null || !InstrumentNameHelper.SaveInstrumentName(instrument.SerialNumber, instrument.InstrumentType, newName))
            {
                return Task.FromResult(false);
            }

            // Raised so listeners can pick up the new name.
            ConnectionChanged?.Invoke(this, new InstrumentEventArgs { Instrument = instrument, InstrumentDriver = this });
            return Task.FromResult(true);
        }

        public void Usb_DeviceAdded(string identifier)
        {
            // Rescans all attached devices. AddDevice skips those already listed, so only new ones
            // are connected and announced.
            foreach (var device in DeviceManager.GetDevices())
            {
                AddDevice(device);
            }
        }

        public void Usb_DeviceRemoved()
        {
            var attached = DeviceManager.GetDevices();

            // ToList takes a snapshot, because RemoveDevice removes from Instruments while the
            // loop runs.
            foreach (var instrument in Instruments.OfType<FractalInstrument>().Where(i => !attached.Contains(i.FractalDevice)).ToList())
            {
                RemoveDevice(instrument.FractalDevice);
            }
        }

        private FractalInstrument GetActiveFractalInstrument()
        {
            // An active instrument of another type and one marked disconnected both count as no
            // active instrument. The error is logged before it is thrown.
            if (!(ActiveInstrument is FractalInstrument instrument) || !instrument.IsConnected)
            {
                var ex = new NoActiveInstrumentException(TranslationHelper.NoInstrumentConnected);
                _logger.LogError(ex.Message, ex);
                throw ex;
            }

            return instrument;
        }

        private void DeviceManagerOnDeviceConnectionChanged(object sender, DeviceConnectionEventArgs e)
        {
            if (e.Attached)
            {
                AddDevice(e.Device);
            }
            else
            {
                RemoveDevice(e.Device);
            }
        }

        private void AddDevice(ICanConnect device)
        {
            FractalInstrument instrument;

            lock (_lockObject)
            {
                // Devices are matched by reference, so a device already listed is neither
                // reconnected nor announced twice.
                if (Instruments.OfType<FractalInstrument>().Any(i => i.FractalDevice == device))
                {
                    return;
                }

                try
                {
                    // A device that fails to connect is logged and left out of the list, and no
                    // event is raised.
                    device.Connect();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.Message, ex);
                    return;
                }

                instrument = new FractalInstrument(device, this);
                Instruments.Add(instrument);

                // The instrument plugged in last becomes the active one.
                ActiveInstrument = instrument;
            }

            _logger.LogInfo($"Connected {instrument.Id}");
            // Handlers run without this driver's lock held.
            ConnectionChanged?.Invoke(this, new InstrumentEventArgs { Instrument = instrument, InstrumentDriver = this });
        }

        private void RemoveDevice(ICanConnect device)
        {
            FractalInstrument instrument;

            lock (_lockObject)
            {
                instrument = Instruments.OfType<FractalInstrument>().FirstOrDefault(i => i.FractalDevice == device);
                if (instrument == null)
                {
                    return;
                }

                Instruments.Remove(instrument);
                // The instrument is marked disconnected as it leaves the list, so anyone still
                // holding it sees IsConnected false.
                instrument.IsConnected = false;

                if (ActiveInstrument == instrument)
                {
                    // When the active instrument goes, the most recently added remaining one takes
                    // its place, or null if none remain.
                    ActiveInstrument = Instruments.LastOrDefault();
                }
            }

            _logger.LogInfo($"Disconnected {instrument.Id}");
            ConnectionChanged?.Invoke(this, new InstrumentEventArgs { Instrument = instrument, InstrumentDriver = this });
        }

        public void Dispose()
        {
            // Unsubscribes before disconnecting so device events stop reaching this driver. The
            // instruments stay in the list.
            DeviceManager.DeviceConnectionChanged -= DeviceManagerOnDeviceConnectionChanged;

            foreach (var instrument in Instruments.OfType<FractalInstrument>())
            {
                instrument.FractalDevice.Disconnect();
            }
        }
    }
}
