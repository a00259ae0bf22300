/*
 * Sends usage events and exceptions to Application Insights through one static TelemetryClient
 * that is built on first use. The static constructor reads the instrumentation key and the enabled
 * flag from settings, then configures the client with version, OS, role and a hashed machine
 * identity. TrackEvent and TrackException send only while Enabled is true, and ToggleTelemetry
 * changes that flag for the running process only.
 */
using AN.InstrumentManager.UI.Helpers;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace AN.InstrumentManager.UI.Telemetry
{
    public static class TelemetryHelper
    {
        private static readonly string TelemetryKey;
        private static readonly TelemetryClient Telemetry;
        private static bool Enabled { get; set; }

        #region Constructors

        /// <summary>
        /// Runs once per AppDomain before first use. TelemetryKey is assigned before
        /// GetAppInsightsClient, which reads it, so the two lines must stay in this order.
        /// </summary>
        static TelemetryHelper()
        {
            TelemetryKey = Properties.Settings.Default.TelemetryKey;
            Telemetry = GetAppInsightsClient();
            Enabled = Properties.Settings.Default.TelemetryEnabled;
        }

        #endregion

        private static TelemetryClient GetAppInsightsClient()
        {
            var configuration = new TelemetryConfiguration
            {
                InstrumentationKey = TelemetryKey,
                TelemetryChannel = new InMemoryChannel
                {
                    DeveloperMode = Debugger.IsAttached
                }
            };
            configuration.TelemetryChannel.DeveloperMode = false; // Ignore above and set always to False on all user machines
            var client = new TelemetryClient(configuration);
            // If there is no entry assembly, the version is left null instead of throwing.
            client.Context.Component.Version = Assembly.GetEntryAssembly()?.GetName().Version.ToString();
            // A new GUID per client means every process run reports as a separate session.
            client.Context.Session.Id = Guid.NewGuid().ToString();
            client.Context.Device.OperatingSystem = Environment.OSVersion.ToString();
            client.Context.Cloud.RoleName = "Instrument Manager";
            client.Context.GlobalProperties.Add("prodBuild", "True");

            // Set instance role as hashed machine name for uniqueness
            using (var md5 = MD5.Create())
            {
                md5.Initialize();
                md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
                // The MD5 hash is 16 bytes, so RoleInstance is a 24-character Base64 string that
                // is stable for a given machine name.
                client.Context.Cloud.RoleInstance = Convert.ToBase64String(md5.Hash);

                LogHelper.LogInfo("TelemetryHelper", client.Context.Cloud.RoleInstance);
            }

            return client;
        }

        /// <summary>
        /// Updates only the in-memory flag and does not write back to settings, so the configured
        /// value returns on the next start.
        /// </summary>
        public static void ToggleTelemetry(bool enabled)
        {
            Enabled = enabled;
        }

        public static void TrackEvent(string key, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null)
        {
            if (Enabled)
            {
                // Events are queued in the in-memory channel and not flushed here, unlike
                // exceptions.
                Telemetry.TrackEvent(key, properties, metrics);
            }
        }

        public static void TrackException(Exception ex, IDictionary<string, string> properties = null)
        {
            // Null exceptions and calls while disabled return without sending anything.
            if (ex == null || !Enabled)
            {
                return;
            }

            try
            {
                Telemetry.TrackException(ex, properties);
                // Each exception is flushed at once, and any error from tracking or flushing is
                // swallowed so that reporting cannot throw into the caller.
                Flush();
            }
            catch
            {
                // Ignore Errors
            }
        }

        private static void Flush()
        {
            Telemetry.Flush();
        }
    }
}
