using System;
using System.Threading.Tasks;
using AN.InstrumentManager.Common.Contracts;

namespace AN.InstrumentManager.UI.InstrumentEngine.Drivers
{
    /// <summary>
    /// RENNEDOR Vision driver with devices added by hand beside those found on the network.
    /// </summary>
    public interface IPMAVisionDriver : IInstrumentDriver
    {
        Task AddManualDevice(string name, string ipAddress);
        /// <summary>
        /// Edits and deletes address a device by its connection Guid, not by name or IP address.
        /// </summary>
        Task EditManualDevice(Guid connectionId, string name, string ipAddress);
        Task DeleteManualDevice(Guid connectionId);
    }
}
