using System;

namespace AN.IM.Shared.Logger
{
    /// <summary>
    /// Abstraction over the telemetry backend that Logger uses for error entries and for the device
    /// id it logs.
    /// </summary>
    public interface ITelemetryClient
    {
        /// <summary>
        /// Device id
        /// </summary>
        string CloudRoleInstance { get; }

        /// <summary>
        /// Tracks the exception log into the telemetry Service
        /// </summary>
        /// <param name="ex">Exception to be tracked</param>
        void TrackException(Exception ex);
    }
}
