/*
 * Checks that Logger writes info, warning and error entries to the Event Log and hands exceptions
 * to the telemetry client, under switches set at construction or toggled later. EventLogFolder is
 * created once for the class as an xUnit fixture. Each test tags its messages with a fresh GUID
 * and reads back only the entries containing it, so entries from other tests in the shared log
 * stay out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using AN.IM.Shared.Logger;
using Xunit;

namespace AN.IM.Shared.Logger.Tests
{
    /// <summary>
    /// Mono keeps Event Log entries as files under MONO_EVENTLOG_TYPE=local:folder; set before
    /// the first EventLog use and removed afterwards. (Windows uses its own Event Log.)
    /// </summary>
    public sealed class EventLogFolder : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "an-logger-tests-" + Guid.NewGuid().ToString("N"));

        public EventLogFolder()
        {
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + _folder);
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }
    }

    public class LoggerTests : IClassFixture<EventLogFolder>
    {

        /// <summary>
        /// Records each exception passed to TrackException so tests can compare them by reference.
        /// </summary>
        private sealed class Telemetry : ITelemetryClient
        {
            public List<Exception> Tracked { get; } = new List<Exception>();

            public string CloudRoleInstance => "device-1";

            public void TrackException(Exception ex) => Tracked.Add(ex);
        }

        private static List<EventLogEntry> Entries(string text)
        {
            using (var log = new EventLog("Instrument manager"))
            {
                // Filtering on message text rather than position in the log keeps tests that share
                // the folder apart.
                return log.Entries.Cast<EventLogEntry>().Where(e => e.Message.Contains(text)).ToList();
            }
        }

        [Fact]
        public void InfoAndErrorEntriesReachTheEventLogAndErrorsTheTelemetry()
        {
            var telemetry = new Telemetry();
            var logger = new Logger(true, true, telemetry);
            var id = Guid.NewGuid().ToString();
            var error = new InvalidOperationException("scale lost");

            logger.LogInfo("info " + id);
            logger.LogError("error " + id, error);

            var entries = Entries(id);
            Assert.Equal(new[] { EventLogEntryType.Information, EventLogEntryType.Error }, entries.Select(e => e.EntryType).ToArray());
            // The logger places a prefix ending in ']' before the message text.
            Assert.Contains("] info " + id, entries[0].Message);
            Assert.Equal(Logger.Event_ID, entries[1].InstanceId);
            Assert.Equal(new[] { error }, telemetry.Tracked);
        }

        [Fact]
        public void InfoEntriesOnlyWhenShowInfoLogsIsOn()
        {
            var logger = new Logger(false, false, new Telemetry());
            var id = Guid.NewGuid().ToString();

            logger.LogInfo("hidden " + id);
            logger.ToggleInfoLogs(true);
            logger.LogInfo("shown " + id);

            // Split(' ')[1] picks the word after the prefix, which holds only while the prefix has
            // no spaces; the entry logged before ToggleInfoLogs(true) must be absent.
            Assert.Equal(new[] { "shown" }, Entries(id).Select(e => e.Message.Split(' ')[1]).ToArray());
        }

        [Fact]
        public void ErrorsReachTheTelemetryOnlyWhenItIsOn()
        {
            var telemetry = new Telemetry();
            var logger = new Logger(false, false, telemetry);
            var id = Guid.NewGuid().ToString();
            var first = new TimeoutException("first");
            var second = new TimeoutException("second");

            logger.LogError("error " + id, first);
            logger.ToggleTelemetry(true);
            logger.LogWarning("warning " + id, second);
            logger.LogError("error " + id, second);

            // All three entries reach the log with info logs off: both errors and the warning.
            Assert.Equal(3, Entries(id).Count);
            // Only the error logged after ToggleTelemetry(true) is tracked; the first error comes
            // before it, and LogWarning does not track its exception.
            Assert.Equal(new[] { second }, telemetry.Tracked);
        }
    }
}
