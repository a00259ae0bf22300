/*
 * Sends exceptions to Application Insights through a client built once in the constructor. That
 * client's context carries the app version, a fresh session id, the OS, a fixed role name and a
 * hashed machine id, and any failure while building it leaves the client null. TrackException
 * ignores null exceptions, sends and flushes each one at once, and swallows errors.
 */
using System;
using System.Security.Cryptography;
using System.Text;

using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;
using System.Reflection;

namespace AN.IM.Shared.Logger
{
    public class ApplicationInsightsTelemetryClient : ITelemetryClient
    {
        private readonly string _telemetryKey;
        private readonly TelemetryClient _telemetryClient;

        /// <summary>
        /// Device id
        /// </summary>
        public string CloudRoleInstance { get; private set; }

        /// <summary>
        /// .ctor
        /// </summary>
        /// <param name="telemetryKey">key for the telemetry</param>
        public ApplicationInsightsTelemetryClient(string telemetryKey)
        {
            _telemetryKey = telemetryKey;
            // The key must be stored first, because GetAppInsightsClient reads _telemetryKey.
            _telemetryClient = GetAppInsightsClient();
        }

        /// <summary>
        /// Tracks the exception log into the telemetry Service
        /// </summary>
        /// <param name="ex">Exception to be tracked</param>
        public void TrackException(Exception ex)
        {
            if (ex == null)
            {
                return;
            }

            try
            {
                _telemetryClient?.TrackException(ex);
                // Flushing pushes the item out of the in-memory channel immediately instead of
                // leaving it buffered.
                _telemetryClient?.Flush();
            }
            catch { }
        }

        /// <summary>
        /// Initializes telemetry service
        /// </summary>
        /// <returns>Initialized telemetry service</returns>
        private TelemetryClient GetAppInsightsClient()
        {
            try
            {
                var telemetryConfiguration = new TelemetryConfiguration
                {
                    InstrumentationKey = _telemetryKey,
                    TelemetryChannel = new InMemoryChannel { DeveloperMode = System.Diagnostics.Debugger.IsAttached} 
                };

                // This replaces the debugger-based value from the initializer, so the prodBuild
                // check below reads false and records "True".
                telemetryConfiguration.TelemetryChannel.DeveloperMode = false;

                TelemetryClient telemetryClient = new TelemetryClient(telemetryConfiguration);
                // The version stays null when there is no entry assembly.
                telemetryClient.Context.Component.Version = Assembly.GetEntryAssembly()?.GetName().Version.ToString();
                // Each client instance gets its own new session id.
                telemetryClient.Context.Session.Id = Guid.NewGuid().ToString();
                telemetryClient.Context.Device.OperatingSystem = Environment.OSVersion.ToString();
                telemetryClient.Context.Cloud.RoleName = "Instrument Manager";
                telemetryClient.Context.GlobalProperties.Add("prodBuild", telemetryConfiguration.TelemetryChannel.DeveloperMode == true ? "False" : "True");


                using (var md = MD5.Create())
                {
                    md.Initialize();
                    // The MD5 of the machine name is the same 16 bytes on every run on that
                    // machine, and Base64 turns it into 24 characters. Only this hash, not the
                    // name, is sent as the role instance.
                    md.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));

                    this.CloudRoleInstance = System.Convert.ToBase64String(md.Hash);
                    telemetryClient.Context.Cloud.RoleInstance = this.CloudRoleInstance;
                }

                return telemetryClient;
            }
            catch (Exception)
            { }

            // A null client makes TrackException a no-op through ?. and leaves CloudRoleInstance
            // null if the failure happened before it was set.
            return null;
        }
    }
}
