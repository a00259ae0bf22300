using System.Collections.Generic;
using System.Threading.Tasks;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.EventArgs;

namespace AN.InstrumentManager.Common.Contracts
{
    /// <summary>
    /// Driver for one instrument type on one port; it finds the instruments and moves worklists to
    /// and from the active instrument.
    /// </summary>
    public interface IInstrumentDriver
    {
        /// <summary>
        ///     Gets or sets the name of the Port
        /// </summary>
        /// <value>
        ///     The port identifier.
        /// </value>
        string PortIdentifier { get; set; }

        IInstrument ActiveInstrument { get; }

        IList<IInstrument> Instruments { get; }

        string DisplayName { get; }

        InstrumentType InstrumentType { get; }

        string ImageName { get; }

        ConnectionStateError ConnectionStateError { get; }

        event System.EventHandler<InstrumentEventArgs> ConnectionChanged;

        /// <summary>
        ///     Gets all instruments of one type connected to one port
        /// </summary>
        /// <returns>Number of instruments</returns>
        int GetInstruments();

        /// <summary>
        /// Reads the worklist from the active instrument.
        /// </summary>
        Worklist GetWorklist();

        /// <summary>
        /// By default the instrument's list is cleared before the transfer.
        /// </summary>
        bool SetWorklist(Worklist worklist, bool cleanBeforeTransfer = true);

        void SetActiveInstrument(string instrumentId);

        Task<bool> RenameInstrument(string instrumentId, string newName);

        void Usb_DeviceAdded(string identifier);

        void Usb_DeviceRemoved();

        /// <summary>
        /// Reports the sync progress to the device as Started, Completed or Faulted.
        /// </summary>
        bool SetSynchronizeWorklistState(SyncState syncState);
    }
}
