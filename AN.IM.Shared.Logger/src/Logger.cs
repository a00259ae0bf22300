using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;

using Newtonsoft.Json;
using MessageType = System.Diagnostics.EventLogEntryType;

namespace AN.IM.Shared.Logger
{
    /// <summary>
    /// Class for handling the logging operations
    /// </summary>
    public sealed class Logger : ILogger
    {
        /// <summary>
        /// Extra information about the current logger instance
        /// </summary>
        private const string Log_Source_Name = "Instrument manager";

        /// <summary>
        /// Base id for the events displayed in Event viewer
        /// </summary>
        public const int Event_ID = 42069;

        /// <summary>
        /// Contains the Event Source (event channel) for the current log entry
        /// </summary>
        private readonly EventLog _eventLog;

        /// <summary>
        /// Flag to hold info where EventSource succesfully initilized
        /// </summary>
        private readonly bool _isSuccesfullyInitilized;

        /// <summary>
        /// Telemetry client
        /// </summary>
        private readonly ITelemetryClient _telemetryClient;

        /// <summary>
        /// Flag that holds info whether INFO log entries should be logged by Event Source
        /// </summary>
        public bool ShowInfoLogs { get; private set; }

        /// <summary>
        /// Flag that holds info whether log entries should be sent to telemetry
        /// </summary>
        public bool IsTelemetryEnabled { get; private set; }

        /// <summary>
        /// Contains info if custom logger event source is succesfully initilized
        /// </summary>
        public bool HasCustomEventSource => _isSuccesfullyInitilized;

        /// <summary>
        /// .ctor
        /// </summary>
        /// <param name="showInfoLogs">Has to be set if INFO messages should be logged</param>
        /// <param name="isTelemetryEnabled">Has to be set if logs should be sent to telemetry</param>
        /// <param name="telemetryClient">Client used for telemetry</param>
        public Logger(bool showInfoLogs, bool isTelemetryEnabled, ITelemetryClient telemetryClient)
        {
            // Registration must happen before the EventLog is built, because the chosen source
            // name depends on its result; a false result means the entry falls back to the
            // "Application" source instead of failing.
            _isSuccesfullyInitilized = InitializeLogSource(Log_Source_Name);

            _eventLog = !_isSuccesfullyInitilized 
                ? new EventLog() { Source = "Application" } // if we coudln't write to a specific instrument manager event source use default windows system event source
                : new EventLog() { Source = Log_Source_Name }; // if ok use custom one

            _telemetryClient = telemetryClient;

            ShowInfoLogs = showInfoLogs;
            IsTelemetryEnabled = isTelemetryEnabled;

            // This runs after ShowInfoLogs is set, so the message is written only when info logs
            // are enabled; setting the flags later would always drop it.
            LogInfo($"Initialized logger with source={_isSuccesfullyInitilized}");
        }

        /// <summary>
        /// Writes error event to the log
        /// </summary>
        /// <param name="message">Extra informations about the exception/s(e.g. what action was taking place when error happened</param>
        /// <param name="ex"></param>
        /// <param name="category">Event category</param>
        /// <param name="callingFilePath">Path to the file where event was called from</param>
        /// <param name="callingMember">Method name in file where eventw as called from</param>
        /// <param name="callingLineNumber">Line number where event was called from</param>
        public void LogError(string message, Exception ex, short category = 0, [CallerFilePath] string callingFilePath = null, [CallerMemberName] string callingMember = "", [CallerLineNumber] int callingLineNumber = -1)
        {
            WriteLogEntry(MessageType.Error, message, Event_ID, category, ex, callingFilePath, callingMember, callingLineNumber);
        }

        /// <summary>
        /// Writes warning event to the log
        /// </summary>
        /// <param name="message">Extra informations about the exception/s(e.g. what action was taking place when error happened</param>
        /// <param name="ex"></param>
        /// <param name="category">Event category</param>
        /// <param name="callingFilePath">Path to the file where event was called from</param>
        /// <param name="callingMember">Method name in file where eventw as called from</param>
        /// <param name="callingLineNumber">Line number where event was called from</param>
        public void LogWarning(string message, Exception ex, short category = 0, [CallerFilePath] string callingFilePath = null, [CallerMemberName] string callingMember = "", [CallerLineNumber] int callingLineNumber = -1)
        {
            WriteLogEntry(MessageType.Warning, message, Event_ID, category, ex, callingFilePath, callingMember, callingLineNumber);
        }

        /// <summary>
        /// Writes warning event to the log
        /// </summary>
        /// <param name="message">Warning message to be logged in the event viewer</param>
        /// <param name="category">Event category</param>
        /// <param name="logData">Data to be shown in the binary form in the Event Viewer</param>
        /// <param name="callingFilePath">Path to the file where event was called from</param>
        /// <param name="callingMember">Method name in file where eventw as called from</param>
        /// <param name="callingLineNumber">Line number where event was called from</param>
        public void LogWarning(string message, object logData = null, short category = 0, [CallerFilePath] string callingFilePath = null, [CallerMemberName] string callingMember = "", [CallerLineNumber] int callingLineNumber = -1)
        {
            WriteLogEntry(MessageType.Warning, message, Event_ID, category, logData, callingFilePath, callingMember, callingLineNumber);
        }

        /// <summary>
        /// Writes info event to the log
        /// </summary>
        /// <param name="message">Extra informations about the exception/s(e.g. what action was taking place when error happened</param>
        /// <param name="category">Event category</param>
        /// <param name="logData">Data to be shown in the binary form in the Event Viewer</param>
        /// <param name="callingFilePath">Path to the file where event was called from</param>
        /// <param name="callingMember">Method name in file where eventw as called from</param>
        /// <param name="callingLineNumber">Line number where event was called from</param>
        public void LogInfo(string message, object logData = null, short category = 0, [CallerFilePath] string callingFilePath = null, [CallerMemberName] string callingMember = "", [CallerLineNumber] int callingLineNumber = -1)
        {
            // Info entries are dropped before any formatting or serialization when the flag is
            // off, so the call costs almost nothing.
            if (!ShowInfoLogs)
            {
                return;
            }

            WriteLogEntry(MessageType.Information, message, Event_ID, category, logData, callingFilePath, callingMember, callingLineNumber);
        }

        /// <summary>
        /// Writes event entries in event viewer
        /// </summary>
        /// <param name="type">Whether entry is error,warning,or info</param>
        /// <param name="message">Message to be logged in the event viewer</param>
        /// <param name="eventId">Event ID by which Event Viewer events can be categorized</param>
        /// <param name="category">Event category</param>
        /// <param name="logData">Data to be shown in the binary form in the Event Viewer</param>
        /// <param name="callingFilePath">Path to the file where event was called from</param>
        /// <param name="callingMember">Method name in file where eventw as called from</param>
        /// <param name="callingLineNumber">Line number where event was called from</param>
        public void WriteLogEntry(MessageType type, string message, int eventId, short category, object logData, [CallerFilePath] string callingFilePath = null, [CallerMemberName] string callingMember = "", [CallerLineNumber] int callingLineNumber = -1)
        {
            try
            {
                // The caller's file, line and member are prefixed to the message, so
                // "[C:\src\A.cs(12)][Run] text" is what the Event Viewer shows; logData is
                // attached as the binary data block.
                _eventLog.WriteEntry($"[{callingFilePath}({callingLineNumber})][{callingMember}] {message}", type, eventId, category, ToByteArray(logData));
            }
            catch
            {
                // silently fail. This is happening due to SecurityException in some calss. Don't really know why and can't debug it ploperly.
            }

            // The event log write above always happens first, so disabling telemetry never
            // suppresses the local entry.
            if (!IsTelemetryEnabled)
            {
                return;
            }

            // Only errors go to telemetry; warnings and info stay in the event log.
            if (type != MessageType.Error)
            {
                return;
            }

            try
            {
                // A non-Exception logData becomes null here, and the shown telemetry client
                // returns early on null, so nothing is sent.
                _telemetryClient.TrackException(logData as Exception);
            }
            catch
            {
                // silently fail. This is happening due to SecurityException in some calss. Don't really know why and can't debug it ploperly.
            }
        }

        /// <summary>
        /// Toggle state of the flag that is indicating whether INFO events should be logged
        /// </summary>
        /// <param name="state">state</param>
        public void ToggleInfoLogs(bool state)
        {
            ShowInfoLogs = state;
        }

        /// <summary>
        /// Toggle state of the flag that is indicating whether logs should be sent to the telemetry
        /// </summary>
        /// <param name="state">state</param>
        public void ToggleTelemetry(bool state)
        {
            IsTelemetryEnabled = state;

            // This is logged only if info logs are on, and it is logged after the flag changes, so
            // the new state is what gets reported.
            LogInfo($"Telemetry switched to {IsTelemetryEnabled}");

            if (IsTelemetryEnabled)
            {
                // Writes the hashed device id into the event log so a local entry can be matched
                // to its telemetry records.
                LogInfo(_telemetryClient.CloudRoleInstance);
            }
        }

        #region Private methods

        /// <summary>
        /// Converts object into an array of the bytes
        /// </summary>
        /// <param name="obj">obj that needs to be converted to the byte array</param>
        /// <returns>Converted object to the byte array</returns>
        private byte[] ToByteArray(object obj)
        {
            // try to covert it into the JSON string as it is binary and more readable 
            try
            {
                // A null obj serializes to the text "null", so entries without data still carry a
                // few bytes; serializer failures such as reference loops fall through to ToString.
                string jsonString = JsonConvert.SerializeObject(obj);

                return Encoding.UTF8.GetBytes(jsonString);
            }
            catch { }

            // if JSON cannot be created then the text form of the object is used
            try
            {
                return Encoding.UTF8.GetBytes(obj?.ToString() ?? string.Empty);
            }
            catch { }

            // Null means the entry is written without binary data.
            return null;
        }

        /// <summary>
        /// Sets the custom event source
        /// </summary>
        /// <param name="logSourceName">Name of the log source</param>
        /// <returns>Indicator that state of the EventSource registration</returns>
        private bool InitializeLogSource(string logSourceName)
        {
            // if source event source exists than all is good
            try
            {
                // SourceExists can throw SecurityException when some event logs cannot be read
                // under limited rights; in that case creation is still attempted below.
                if (EventLog.SourceExists(logSourceName))
                {
                    return true;
                }
            }
            catch (SecurityException)
            {
                // silently fail as we want to avoid any unsuccesfull logging tring to register custom log when privilegies are limited
            }

            try
            {
                // The log and the source share one name, so entries go to a separate log rather
                // than to Application. Creating a source needs administrative rights.
                EventLog.CreateEventSource(logSourceName, logSourceName);
                return true;
            }
            catch (ArgumentException)
            {
                // ArgumentException is rethrown and so escapes the constructor, unlike the
                // permission failures, which lead to the fallback source.
                throw;
            }
            catch (SecurityException)
            {
                // silently fail as we want to avoid any unsuccesfull logging tring to register custom log when privilegies are limited
            }
            catch (InvalidOperationException)
            {
                // silently fail as we want to avoid any unsuccesfull logging tring to register custom log when privilegies are limited
            }
            catch
            {
                // silently fail as we want to avoid any unsuccesfull logging tring to register custom log when privilegies are limited
            }

            return false;
        }

        #endregion Private methods
    }
}
