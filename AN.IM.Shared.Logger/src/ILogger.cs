using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace AN.IM.Shared.Logger
{
    /// <summary>
    /// Outlines functionality for the general purpose logging class
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Flag that holds info whether INFO log entries should be logged by Event Source
        /// </summary>
        bool ShowInfoLogs { get;  }

        /// <summary>
        /// Flag that holds info whether log entries should be sent to telemetry
        /// </summary>
        bool IsTelemetryEnabled { get;  }

        /// <summary>
        /// Contains info if log extended log source was created sucesfully
        /// </summary>
        bool HasCustomEventSource { get; }

        /// <summary>
        /// Toggle logging of the INFO messages
        /// </summary>
        /// <param name="state">state to toggle on/off</param>
        void ToggleInfoLogs(bool state);

        /// <summary>
        /// Toggle the state of the logging of the messages into the telemetry(Application Insights)
        /// </summary>
        /// <param name="state">state to toggle on/off</param>
        void ToggleTelemetry(bool state);

        /// <summary>
        /// Logs error messages into the event viewer log where Instrument Mangaer is enlisted as an Event Source
        /// </summary>
        /// <param name="message">Human readable message</param>
        /// <param name="ex">Exception data that is logged</param>
        /// <param name="category">Shortcode of the event category</param>
        /// <param name="callingFilePath">File from where log was called</param>
        /// <param name="callingMember">Member/Method from where log was called</param>
        /// <param name="callingLineNumber">Line number where lof was called from</param>
        void LogError(
            String message,
            Exception ex,
            Int16 category = 0,
            [CallerFilePath]
            String callingFilePath = null,
            [CallerMemberName]
            String callingMember = "",
            [CallerLineNumber]
            Int32 callingLineNumber = -1
            );

        /// <summary>
        /// Logs info messages into the event viewer log where in the use is enlisted as an Event Source
        /// </summary>
        /// <param name="message">Human readable message</param>
        /// <param name="logData">Actual data that is given in the object form and will be converted</param>
        /// <param name="category">Shortcode of the event category</param>
        /// <param name="callingFilePath">File from where log was called</param>
        /// <param name="callingMember">Member/Method from where log was called</param>
        /// <param name="callingLineNumber">Line number where lof was called from</param>
        void LogInfo(
            String message,
            Object logData = null,
            Int16 category = 0,
            [CallerFilePath]
            String callingFilePath = null,
            [CallerMemberName]
            String callingMember = "",
            [CallerLineNumber]
            Int32 callingLineNumber = -1
            );

        /// <summary>
        /// Logs warning messages into the event viewer log where in the use is enlisted as an Event Source
        /// </summary>
        /// <param name="message">Human readable message</param>
        /// <param name="logData">Actual data that is given in the object form and will be converted</param>
        /// <param name="category">Shortcode of the event category</param>
        /// <param name="callingFilePath">File from where log was called</param>
        /// <param name="callingMember">Member/Method from where log was called</param>
        /// <param name="callingLineNumber">Line number where lof was called from</param>
        void LogWarning(
           String message,
           Object logData = null,
           Int16 category = 0,
           [CallerFilePath]
            String callingFilePath = null,
           [CallerMemberName]
            String callingMember = "",
           [CallerLineNumber]
            Int32 callingLineNumber = -1
        );

        /// <summary>
        /// Logs warning messages into the event viewer log where in the use is enlisted as an Event Source
        /// </summary>
        /// <param name="message">Human readable message</param>
        /// <param name="ex">Exception data that is logged</param>
        /// <param name="category">Shortcode of the event category</param>
        /// <param name="callingFilePath">File from where log was called</param>
        /// <param name="callingMember">Member/Method from where log was called</param>
        /// <param name="callingLineNumber">Line number where lof was called from</param>
        void LogWarning(
           String message,
           Exception ex,
           Int16 category = 0,
           [CallerFilePath]
            String callingFilePath = null,
           [CallerMemberName]
            String callingMember = "",
           [CallerLineNumber]
            Int32 callingLineNumber = -1
        );

        /// <summary>
        /// Writes log entry in the event viewer
        /// </summary>
        /// <param name="type">Type of event</param>
        /// <param name="message">Human readble message</param>
        /// <param name="eventId">Event id of the entry</param>
        /// <param name="category">Category of the event</param>
        /// <param name="logData">Additional data to be entered</param>
        /// <param name="callingFilePath">File from where log was called</param>
        /// <param name="callingMember">Member/Method from where log was called</param>
        /// <param name="callingLineNumber">Line number where lof was called from</param>
        void WriteLogEntry(
            EventLogEntryType type,
            String message,
            Int32 eventId,
            Int16 category,
            Object logData,
            [CallerFilePath]
            String callingFilePath = null,
            [CallerMemberName]
            String callingMember = "",
            [CallerLineNumber]
            Int32 callingLineNumber = -1
            );
    }
}
