/*
 * Keeps at most one connected scale active and announces it. The constructor tries the port stored
 * in the settings at once. Usb_DeviceAdded connects on a given or stored port and retries while
 * the scale does not answer, and Usb_DeviceRemoved drops the active scale. Both paths end in
 * OnConnectionChanged, which sets the active instrument and raises ConnectionChanged. The worklist
 * methods always throw NotSupportedException.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.InstrumentEngine.Instruments;
using AN.InstrumentManager.UI.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AN.IM.Shared.Logger;

namespace AN.InstrumentManager.UI.InstrumentEngine.Drivers
{
    /// <summary>
    /// Engine driver of the Mettler serial scale (Mettler.Driver), built like RENNEDOR7500Driver over RENNEDOR.V7500.Driver.
    /// </summary>
    public class MettlerDriver : BaseSerialMixInstrumentDriver, IInstrumentDriver, IDisposable
    {
        #region Private variables

        private readonly ILogger _logger;

        #endregion
        public MettlerDriver(IInstrumentEngine engine, ILogger logger) : base(engine)
        {
            _logger = logger;
            Instruments = new List<IInstrument>();

            // A null identifier makes the attempt use the port from the settings. The attempt is
            // not awaited, so the constructor can return before the scale is connected.
            Usb_DeviceAdded(null);
        }
        #region Events / Methods

        public event EventHandler<Common.EventArgs.InstrumentEventArgs> ConnectionChanged;

        #endregion

        #region Properties

        public new ConnectionStateError ConnectionStateError { get; set; }

        public IList<IInstrument> Instruments { get; set; }

        public IInstrument ActiveInstrument { get; private set; }

        public string DisplayName => "Mettler Toledo (Serial)";

        public InstrumentType InstrumentType => InstrumentType.MettlerBBA;

        public string ImageName => "MettlerScale";

        #endregion

        public int GetInstruments()
        {
            // Reports 1 or 0 by the active scale alone, whatever else Instruments holds.
            return ActiveInstrument != null && ActiveInstrument.IsConnected ? 1 : 0;
        }

        public void SetActiveInstrument(string instrumentId)
        {
            _logger.LogInfo("Start");

            ActiveInstrument = Instruments.FirstOrDefault(x => x.Id == instrumentId);

            _logger.LogInfo("Finish");
        }

        public Task<bool> RenameInstrument(string instrumentId, string newName)
        {
            var instrument = Instruments.FirstOrDefault(i => i.Id == instrumentId);

            if (instrument == null)
            {
                return Task.FromResult(false);
            }

            var savedSuccessfully = InstrumentNameHelper.SaveInstrumentName(instrument.SerialNumber, instrument.InstrumentType, newName);

            // Only a successful save raises ConnectionChanged; an unknown id or a failed save
            // returns false.
            if (savedSuccessfully)
            {
                ConnectionChanged?.Invoke(this, new Common.EventArgs.InstrumentEventArgs { Instrument = instrument, InstrumentDriver = this });

                return Task.FromResult(true);
            }

            return Task.FromResult(false);
        }

        public Worklist GetWorklist()
        {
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

        public void Usb_DeviceAdded(string identifier)
        {
            Usb_DeviceAdded(identifier, 0);
        }

        /// <summary>
        /// Runs as async void, so callers cannot await it or see its exceptions. Everything thrown
        /// inside is caught and logged here.
        /// </summary>
        private async void Usb_DeviceAdded(string identifier, int attempt)
        {
            if (string.IsNullOrWhiteSpace(identifier))
                identifier = Settings.Default.RENNEDOR_ComPort;

            PortIdentifier = identifier;

            try
            {
                var instrument = new MettlerInstrument();
                // A new instrument object is built for every attempt, and a scale is listed only
                // if it reports connected after initialisation.
                await instrument.InitializeAsync(new Mettler.Driver.MettlerScale(PortIdentifier));

                if (instrument.IsConnected)
                {
                    _logger.LogInfo("Connected");

                    // A scale whose serial number is already listed is not added again.
                    // SingleOrDefault throws if two listed scales share a serial number, and the
                    // catch below logs it.
                    if (Instruments.SingleOrDefault(i => i.SerialNumber == instrument.SerialNumber) == null)
                    {
                        _logger.LogInfo("Added to scale list");

                        Instruments.Add(instrument);
                    }
                    // A scale becomes active only when none is. The one made active is the last in
                    // Instruments, which is the new scale only if it was just appended.
                    if (ActiveInstrument == null)
                    {
                        _logger.LogInfo("Set as active");

                        OnConnectionChanged(new Common.EventArgs.ConnectionChangedEventArgs(Instruments.LastOrDefault(), true));
                    }
                }
                else if (attempt < 3)
                {
                    // Attempts are numbered from 0 and retried while below 3, one second apart, so
                    // a silent scale is tried four times (0, 1, 2, 3) before giving up. The retry
                    // is not awaited, and this call returns without logging Finish.
                    _logger.LogInfo($"Scale not connected, attempting retry ({attempt})");
                    await Task.Delay(1000);
                    Usb_DeviceAdded(identifier, (attempt + 1));
                    return;
                }
                else
                {
                    _logger.LogInfo("Could not connect to scale");
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message, e);
            }

            _logger.LogInfo("Finish");
        }

        public void Usb_DeviceRemoved()
        {
            _logger.LogInfo("Start");
            try
            {
                // Removes the scale matching the active scale's serial number and disposes it if
                // it implements IDisposable.
                var instrument = Instruments.SingleOrDefault(i => i.SerialNumber == ActiveInstrument?.SerialNumber);

                if (instrument != null)
                {
                    Instruments.Remove(instrument);
                    (instrument as IDisposable)?.Dispose();
                }

                // Announced even when no scale was removed. It passes a null id to
                // SetActiveInstrument, which finds no scale unless a listed one has a null id.
                OnConnectionChanged(new Common.EventArgs.ConnectionChangedEventArgs(null, false));
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message, e);
            }

            _logger.LogInfo("Finish");
        }

        private void OnConnectionChanged(Common.EventArgs.ConnectionChangedEventArgs e)
        {
            _logger.LogInfo("Start");

            // The active instrument is set before the event is raised, so handlers already see it.
            SetActiveInstrument(e.Instrument?.Id);
            ConnectionChanged?.Invoke(this, new Common.EventArgs.InstrumentEventArgs { Instrument = e.Instrument, InstrumentDriver = this });

            _logger.LogInfo("Finish");
        }
        protected virtual void Dispose(bool disposing)
        {
            // Called with false it does nothing. With true it disposes only the active scale, not
            // the others in Instruments.
            if (!disposing)
            {
                return;
            }

            (ActiveInstrument as MettlerInstrument)?.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
