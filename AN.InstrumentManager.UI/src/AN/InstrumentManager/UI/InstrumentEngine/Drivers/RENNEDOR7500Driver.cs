/*
 * Drives a serial-connected scale through one instrument wrapper. It connects when constructed and
 * again whenever Usb_DeviceAdded is called, retrying after a delay. Every instrument that connects
 * is kept in Instruments, unique by serial number. The first one becomes ActiveInstrument by way
 * of OnConnectionChanged, which also raises ConnectionChanged. Usb_DeviceRemoved removes and
 * disposes the active instrument and clears it again. Worklist operations are not supported.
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
    public class RENNEDOR7500Driver : BaseSerialMixInstrumentDriver, IInstrumentDriver, IDisposable
    {
        #region Private variables

        private readonly ILogger _logger;

        #endregion
        /// <summary>
        /// The instrument list must exist before Usb_DeviceAdded runs, because the connect path
        /// adds to it.
        /// </summary>
        public RENNEDOR7500Driver(IInstrumentEngine engine, ILogger logger) : base(engine)
        {
            _logger = logger;
            Instruments = new List<IInstrument>();

            // A null identifier makes the connect path fall back to the configured COM port. The
            // connect runs as async void, so the constructor returns before the scale has
            // answered.
            Usb_DeviceAdded(null);
        }
        #region Events / Methods

        public event EventHandler<Common.EventArgs.InstrumentEventArgs> ConnectionChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base class member, so a caller typed as the base class reads a different
        /// property.
        /// </summary>
        public new ConnectionStateError ConnectionStateError { get; set; }

        public IList<IInstrument> Instruments { get; set; }

        /// <summary>
        /// The current active instrument
        /// Implements <see cref="IInstrumentDriver" />
        /// </summary>
        public IInstrument ActiveInstrument { get; private set; }

        public string DisplayName => "Sartorius RENNEDOR (Serial)";

        /// <summary>
        /// The instrument type
        /// Implements <see cref="IInstrumentDriver" />
        /// </summary>
        public InstrumentType InstrumentType => InstrumentType.RENNEDOR7500Scale;

        /// <summary>
        /// The image resource (for UI) to use for this device
        /// Implements <see cref="IInstrumentDriver" />
        /// </summary>
        public string ImageName => "RENNEDOR7500Scale";

        #endregion

        /// <summary>
        /// Gets the instruments found
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int GetInstruments()
        {
            // Reports a count of 0 or 1: only a connected active instrument counts, however many
            // entries Instruments holds.
            return ActiveInstrument != null && ActiveInstrument.IsConnected ? 1 : 0;
        }

        /// <summary>
        /// Sets the active instrument
        /// </summary>
        /// <param name="instrumentId">The instrument identifier.</param>
        public void SetActiveInstrument(string instrumentId)
        {
            _logger.LogInfo("Start");

            // A null id clears the active instrument, unless a listed instrument has a null Id, in
            // which case that one is selected.
            ActiveInstrument = Instruments.FirstOrDefault(x => x.Id == instrumentId);

            _logger.LogInfo("Finish");
        }

        /// <summary>
        /// Renames the instrument
        /// </summary>
        /// <param name="instrumentId">The instrument identifier.</param>
        /// <param name="newName">The new name.</param>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        public Task<bool> RenameInstrument(string instrumentId, string newName)
        {
            var instrument = Instruments.FirstOrDefault(i => i.Id == instrumentId);

            if (instrument == null)
            {
                return Task.FromResult(false);
            }

            // The name is stored by serial number and instrument type, not by Id.
            var savedSuccessfully = InstrumentNameHelper.SaveInstrumentName(instrument.SerialNumber, instrument.InstrumentType, newName);

            if (savedSuccessfully)
            {
                // Raising ConnectionChanged with the renamed instrument lets listeners pick up the
                // new name.
                ConnectionChanged?.Invoke(this, new Common.EventArgs.InstrumentEventArgs { Instrument = instrument, InstrumentDriver = this });

                return Task.FromResult(true);
            }

            return Task.FromResult(false);
        }

        /// <summary>
        /// Not implemented because RENNEDOR Scale doesn't have a worklist on the device.
        /// </summary>
        /// <exception cref="NotSupportedException"></exception>
        public Worklist GetWorklist()
        {
            throw new NotSupportedException("RENNEDOR 7500 Scales don't have work lists.");
        }

        /// <summary>
        /// Not implemented because RENNEDOR Scale doesn't have a worklist on the device.
        /// </summary>
        /// <exception cref="NotSupportedException"></exception>
        public bool SetSynchronizeWorklistState(SyncState syncState)
        {
            throw new NotSupportedException("RENNEDOR 7500 Scales don't have work lists.");
        }

        /// <summary>
        /// Not implemented because RENNEDOR Scale doesn't have a worklist on the device.
        /// </summary>
        /// <exception cref="NotSupportedException"></exception>
        public bool SetWorklist(Worklist worklist, bool cleanBeforeTransfer = true)
        {
            throw new NotSupportedException("RENNEDOR 7500 Scales don't have work lists.");
        }

        /// <summary>
        /// Gets or sets the port identifier, that is the Microsoft Windows port for the device,
        /// it can be modified by the driver to enable us to connect to a device using the
        /// manufacturers driver
        /// </summary>
        /// <value>The port identifier.</value>
        public string PortIdentifier { get; set; }

        public void Usb_DeviceAdded(string identifier)
        {
            Usb_DeviceAdded(identifier, 0);
        }

        /// <summary>
        /// With attempt starting at 0, a scale that never reports connected is tried four times:
        /// attempts 0, 1 and 2 retry, and attempt 3 gives up.
        /// </summary>
        private async void Usb_DeviceAdded(string identifier, int attempt)
        {
            if (string.IsNullOrWhiteSpace(identifier))
                identifier = Settings.Default.RENNEDOR_ComPort;

            // This is updated on every call, so it reflects the port of the latest connect try
            // even if that try fails.
            PortIdentifier = identifier;

            try
            {
                var instrument = new PMAV7500Instrument(_logger);
                await instrument.InitializeAsync(new RENNEDOR.V7500.Driver.RENNEDOR7500Scale(PortIdentifier));

                if (instrument.IsConnected)
                {
                    _logger.LogInfo("Connected");

                    // Deduplicates by serial number, so a reconnect of the same scale does not add
                    // a second entry and the newly created wrapper is left out of the list.
                    if (Instruments.SingleOrDefault(i => i.SerialNumber == instrument.SerialNumber) == null)
                    {
                        _logger.LogInfo("Added to scale list");

                        Instruments.Add(instrument);
                    }
                    if (ActiveInstrument == null)
                    {
                        _logger.LogInfo("Set as active");

                        // Only the first connection selects an active instrument. It passes the
                        // last list entry, which may be an older entry rather than this wrapper if
                        // the serial number was already listed.
                        OnConnectionChanged(new Common.EventArgs.ConnectionChangedEventArgs(Instruments.LastOrDefault(), true));
                    }
                }
                else if (attempt < 3)
                {
                    _logger.LogInfo($"Scale not connected, attempting retry ({attempt})");
                    // The retry waits one second, and the recursive call is not awaited, so this
                    // invocation ends here.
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
                // Connection failures are logged and not rethrown. No exception can escape an
                // async void method into the constructor or the caller.
                _logger.LogError(e.Message, e);
            }

            _logger.LogInfo("Start");
        }

        public void Usb_DeviceRemoved()
        {
            _logger.LogInfo("Start");
            try
            {
                // Matches on the active instrument's serial number. If no instrument is active, it
                // matches entries with a null serial number. If several entries match,
                // SingleOrDefault throws, the catch logs it, and no ConnectionChanged is raised.
                var instrument = Instruments.SingleOrDefault(i => i.SerialNumber == ActiveInstrument?.SerialNumber);

                if (instrument != null)
                {
                    Instruments.Remove(instrument);
                    (instrument as IDisposable)?.Dispose();
                }

                // Passing a null instrument makes OnConnectionChanged clear ActiveInstrument and
                // tell listeners that the connection is gone.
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

            // Updates ActiveInstrument before the event fires, so handlers that read it see the
            // new state.
            SetActiveInstrument(e.Instrument?.Id);
            ConnectionChanged?.Invoke(this, new Common.EventArgs.InstrumentEventArgs { Instrument = e.Instrument, InstrumentDriver = this });

            _logger.LogInfo("Finish");
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            (ActiveInstrument as PMAV7500Instrument)?.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already released the instrument, so finalization is suppressed.
            GC.SuppressFinalize(this);
        }
    }
}
