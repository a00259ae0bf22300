/*
 * Wraps log4net in static helpers. Initialize loads the XML configuration and redirects the root's
 * file appenders to a data folder, or to a Logs folder under the working directory. The Log
 * overloads then format each message as source, a tab and the text, and route it to the matching
 * log4net level. Exception logs write the message, then each line of the exception text, then
 * optionally send the exception to telemetry. Separately, an in-memory history keeps the newest
 * 250 entries for each instrument, keyed by type and id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AN.InstrumentManager.Common;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Infos;
using AN.InstrumentManager.UI.Telemetry;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Repository.Hierarchy;

namespace AN.InstrumentManager.UI.Helpers
{
    public static class LogHelper
    {
        static LogHelper()
        {
            // The logger is named after LogHelper itself, so every entry comes from one logger,
            // and the caller is identified only by the source argument.
            _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        #region LogHelper

        private static readonly ILog _log;
        public static void Initialize()
        {
            // Configuration must be loaded first, because the GetLogFolder setter rewrites the
            // appenders it creates. If the data folder is empty, the method returns and the
            // configured file paths stay untouched.
            XmlConfigurator.Configure();
            var dataFolder = DirectoryHelper.GetDataFolder();
            if (string.IsNullOrEmpty(dataFolder)) return;
            if (!Directory.Exists(dataFolder))
            {
                try
                {
                    Directory.CreateDirectory(dataFolder);
                }
                catch (Exception)
                {
                    dataFolder = null;
                }
            }
            // Reached with null only when the data folder could not be created, so the working
            // directory becomes the fallback.
            if (dataFolder == null)
            {
                dataFolder = Path.Combine(Environment.CurrentDirectory, "Logs");
                if (!Directory.Exists(dataFolder))
                {
                    try
                    {
                        Directory.CreateDirectory(dataFolder);
                    }
                    catch (Exception)
                    {
                        dataFolder = null;
                    }
                }
            }

            if (dataFolder == null) return;

            // The setter is given a full file path here, not a folder. The getter later reports
            // only the directory part of that path.
            var logFile = Path.Combine(dataFolder, InstrumentManagerInfo.LogFileName);
            GetLogFolder = logFile;
        }

        /// <summary>
        /// FATAL, ERROR, WARNING and DEBUG map to their own levels, and INFO or any other value
        /// goes to Info.
        /// </summary>
        private static void Log(LogType logType, string source, string friendlyMessage)
        {
            var message = string.Format("{0}\t{1}", source, friendlyMessage);
            switch (logType)
            {
                case LogType.FATAL:
                    _log.Fatal(message);
                    break;
                case LogType.ERROR:
                    _log.Error(message);
                    break;
                case LogType.WARNING:
                    _log.Warn(message);
                    break;
                case LogType.DEBUG:
                    _log.Debug(message);
                    break;
                default:
                    _log.Info(message);
                    break;
            }
        }

        private static void Log(LogType logType, string source, Exception exception, string friendlyMessage)
        {
            Log(logType, source, friendlyMessage);

            // Splitting on '\n' and stripping '\r' gives each line of the exception text its own
            // entry with the source prefix. For example, "A\r\nB" is logged as "A" and "B".
            if (string.IsNullOrEmpty(exception.ToString())) return;
            var stackTraceLines = exception.ToString().Split('\n');
            foreach (var line in stackTraceLines)
            {
                Log(logType, source, line.Replace("\r", string.Empty));
            }

            // A telemetry failure is only written to the console, so logging an exception does not
            // throw because of telemetry.
            if (TelemetryEnabled)
            {
                try
                {
                    TelemetryHelper.TrackException(exception);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        private static void Log(LogType logType, string source, string formatString, params object[] args)
        {
            // Placeholders must match args, and literal braces in formatString must be doubled,
            // otherwise string.Format throws.
            var friendlyMessage = string.Format(formatString, args);
            Log(logType, source, friendlyMessage);
        }

        /// <summary>
        /// Info logging is off by default, and callers must set this flag to get LogInfo output.
        /// </summary>
        public static bool ShowInfoLogs = false;

        public static void LogInfo(string source, string formatString, params object[] args)
        {
            // The flag is checked before formatting, so disabled info calls never format their
            // arguments.
            if(ShowInfoLogs)
                Log(LogType.INFO, source, formatString, args);
        }

        public static void LogWarning(string source, string formatString, params object[] args)
        {
            Log(LogType.WARNING, source, formatString, args);
        }

        public static void LogError(string source, Exception ex, string formatString, params object[] args)
        {
            Log(LogType.ERROR, source, ex, formatString, args);
        }

        public static void LogFatal(string source, Exception ex, string formatString, params object[] args)
        {
            Log(LogType.FATAL, source, ex, formatString, args);
        }

        private static void Log(LogType logType, string source, Exception exception, string formatString, params object[] args)
        {
            var friendlyMessage = string.Format(formatString, args);
            Log(logType, source, exception, friendlyMessage);
        }

        public static string GetLogFolder
        {
            get
            {
                var hierarchy = LogManager.GetRepository() as Hierarchy;
                // Only appenders whose exact type is FileAppender or RollingFileAppender count,
                // and the first one found supplies the path.
                var fileName = hierarchy?.Root.Repository.GetAppenders()
                    .Select(appender => new { appender, type = appender.GetType() })
                    .Where(a => a.type == typeof(FileAppender) || a.type == typeof(RollingFileAppender))
                    .Select(a => ((FileAppender)a.appender).File)
                    .FirstOrDefault();

                if (string.IsNullOrEmpty(fileName)) return null;
                return new FileInfo(fileName ?? throw new InvalidOperationException()).DirectoryName;
            }
            set
            {
                var hierarchy = (Hierarchy)LogManager.GetRepository();
                var appenders = hierarchy.Root.Appenders.Cast<IAppender>()
                    .Select(a => new { a, type = a.GetType() })
                    .Where(a => a.type == typeof(FileAppender) || a.type == typeof(RollingFileAppender))
                    .Select(a => a.a);

                // Each matching appender gets the new file and is reactivated, so it reopens its
                // output at that path.
                foreach (var appender in appenders.Cast<FileAppender>())
                {
                    appender.File = value;
                    appender.ActivateOptions();
                }
            }
        }

        #endregion
        #region InstrumentLog

        /// <summary>
        /// Maps a "type.id" key to that instrument's entries, oldest first.
        /// </summary>
        private static readonly Dictionary<string, List<string>> InstrumentLog = new Dictionary<string, List<string>>();

        public static void LogInstrument(string instrumentType, string instrumentId, string description)
        {
            var timeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            var value = $"{timeStamp}\t{description}";
            var key = GetInstrumentLogKey(instrumentType, instrumentId);
            // The existing list is taken out, extended and added back under the same key.
            if (InstrumentLog.ContainsKey(key))
            {
                var entries = InstrumentLog[key];
                InstrumentLog.Remove(key);
                entries.Add(value);
                // Each call adds one entry, so removing a single oldest entry keeps the cap. For
                // example, the 251st entry raises the count to 251, and dropping index 0 leaves
                // 250.
                if (entries.Count > 250)
                {
                    entries.RemoveAt(0);
                }
                InstrumentLog.Add(key, entries);
            }
            else
            {
                InstrumentLog.Add(key, new List<string> { value });
            }
        }

        public static string GetInstrumentLog(string instrumentType, string instrumentId)
        {
            var key = GetInstrumentLogKey(instrumentType, instrumentId);
            // An instrument with no entries yields an empty string. Otherwise the entries are
            // joined one per line, oldest first.
            if (!InstrumentLog.TryGetValue(key, out var lines)) return string.Empty;
            return string.Join(Environment.NewLine, lines.ToArray());
        }

        private static string GetInstrumentLogKey(string instrumentType, string instrumentId)
        {
            // Type and id are joined with a dot, so ("a.b","c") and ("a","b.c") both map to
            // "a.b.c".
            return $"{instrumentType}.{instrumentId}";
        }

        #endregion

        /// <summary>
        /// This flag only controls whether exception logs are sent to TelemetryHelper.
        /// </summary>
        public static bool TelemetryEnabled = false;
    }
}
