/*
 * Exposes a single stub scale instrument to the instrument engine. The constructor creates one
 * instrument and holds it both as the active instrument and as the only entry of Instruments.
 * GetInstruments reports 1 or 0 depending on whether the active instrument is connected. Renaming
 * stores the new name through a helper and, only on success, raises ConnectionChanged. Worklist
 * operations throw NotSupportedException, and the USB add and remove handlers do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.EventArgs;
using AN.IM.Shared.Logger;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.InstrumentEngine.Instruments;

namespace AN.InstrumentManager.UI.InstrumentEngine.Drivers
{
    public class StubScaleDriver : BaseSerialMixInstrumentDriver, IInstrumentDriver
    {
        /// <summary>
        /// Starts as the constructed instrument, but SetActiveInstrument can replace it with null;
        /// GetInstruments treats null as zero instruments.
        /// </summary>
        private StubScaleInstrument _activeInstrument;
        private readonly ILogger _logger;

        public StubScaleDriver(IInstrumentEngine engine, ILogger logger) : base(engine)
        {
            _activeInstrument = new StubScaleInstrument();
            Instruments = new List<IInstrument> { _activeInstrument };
            _logger = logger;
        }

        #region Properties

        public IInstrument ActiveInstrument => _activeInstrument;

        public IList<IInstrument> Instruments { get; set; }

        public string DisplayName => _activeInstrument.Name;

        public InstrumentType InstrumentType => InstrumentType.Stub;

        public string ImageName => "RENNEDOR7500Scale";

        public ConnectionStateError ConnectionStateError { get; set; }

        #endregion

        public int GetInstruments()
        {
            // Returns a count, not a list: 1 only when an active instrument exists and is
            // connected, otherwise 0.
            return _activeInstrument != null && _activeInstrument.IsConnected ? 1 : 0;
        }

        public Task<bool> RenameInstrument(string instrumentId, string newName)
        {
            // Matches ids by exact string equality; if ids repeat, the first match wins.
            var instrument = Instruments.FirstOrDefault(i => i.Id == instrumentId);
            if (instrument == null)
                return Task.FromResult(false);

            // The name is stored under the instrument's serial number and type, not its id.
            if (InstrumentNameHelper.SaveInstrumentName(instrument.SerialNumber, instrument.InstrumentType, newName))
            {
                // ConnectionChanged is reused to announce the rename, and it carries both the
                // renamed instrument and this driver.
                ConnectionChanged?.Invoke(
                    this,
                    new InstrumentEventArgs { Instrument = instrument, InstrumentDriver = this });
                return Task.FromResult(true);
            }

            return Task.FromResult(false);
        }

        public Common.DataEntities.Worklist GetWorklist()
        {
            throw new NotSupportedException("Stub scales do not support worklists.");
        }

        public void SetActiveInstrument(string instrumentId)
        {
            _logger.LogInfo("Start");
            // The `as` cast yields null both for an unknown id and for a match that is not a
            // StubScaleInstrument.
            _activeInstrument = Instruments.FirstOrDefault(x => x.Id == instrumentId) as StubScaleInstrument;
            _logger.LogInfo("Finish");
        }

        public bool SetSynchronizeWorklistState(SyncState syncState)
        {
            throw new NotSupportedException("Stub scales do not support worklists.");
        }

        public bool SetWorklist(Common.DataEntities.Worklist worklist, bool cleanBeforeTransfer = true)
        {
            throw new NotSupportedException("Stub scales do not support worklists.");
        }

        public event EventHandler<InstrumentEventArgs> ConnectionChanged;

        /// <summary>
        /// `new` hides the base property, so code that holds the base type reads the base
        /// PortIdentifier, not this one.
        /// </summary>
        public new string PortIdentifier { get; set; }

        /// <summary>
        /// USB arrival and removal have no effect on this driver.
        /// </summary>
        public void Usb_DeviceAdded(string identifier = null)
        {
        }

        public void Usb_DeviceRemoved()
        {
        }
    }
}
