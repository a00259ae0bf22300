/*
 * Routes System.Diagnostics trace output into an ILogger as Information entries, so trace messages
 * land in the same log. Write and WriteLine forward identically, adding no newline.
 */
using System.Diagnostics;

namespace AN.IM.Shared.Logger
{
    public class LoggerTraceListener : TraceListener
    {
        private readonly ILogger _logger;

        public LoggerTraceListener(ILogger logger)
        {
            _logger = logger;
        }

        public override void Write(string message)
        {
            // Null or empty messages are skipped, so no blank entries are logged.
            if (!string.IsNullOrEmpty(message))
            {
                // Event id Logger.Event_ID and category 1 are fixed for every trace message.
                _logger.WriteLogEntry(System.Diagnostics.EventLogEntryType.Information,
                   message,
                   Logger.Event_ID,
                   1,
                   null,
                   null,
                   "");
            }
        }

        public override void WriteLine(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                // Identical to Write, including the fixed event id and category; no line break is
                // appended.
                _logger.WriteLogEntry(System.Diagnostics.EventLogEntryType.Information,
                    message,
                    Logger.Event_ID,
                    1,
                    null,
                    null,
                    "");
            }
        }
    }
}
