using System.Collections.Generic;

namespace AN.InstrumentManager.UI.SignalR
{
    /// <summary>
    /// One set shared by the whole process; adding a client id already present leaves it unchanged.
    /// </summary>
    public static class Connections
    {
        /// <summary>
        /// Gets registered clients collection.
        /// </summary>
        public static HashSet<string> RegisteredClients { get; } = new HashSet<string>();
    }
}
