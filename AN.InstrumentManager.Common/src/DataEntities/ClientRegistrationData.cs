using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace AN.InstrumentManager.Common.DataEntities
{
    /// <summary>
    /// Drivers to register for one client connection.
    /// </summary>
    [DebuggerDisplay("ClientRegistrationData ID: {ConnectionId}")]
    public class ClientRegistrationData
    {
        /// <summary>
        ///     Connection ID
        /// </summary>
        public string ConnectionId { get; set; }

        /// <summary>
        ///     Drivers to be registered
        /// </summary>
        public List<Driver> Drivers { get; set; }

        /// <summary>
        ///     Exception, if present
        /// </summary>
        public Exception Exception { get; set; }
    }
}
