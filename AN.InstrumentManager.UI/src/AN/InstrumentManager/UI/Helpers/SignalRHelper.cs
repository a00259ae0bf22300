/*
 * Hosts a self-hosted SignalR server and pushes events from the rest of the program to clients of
 * InstrumentManagerHub. StartServer first installs a Json.NET serializer restricted to chosen
 * types, then creates, maps and starts the server held in the static _server field. StopServer
 * tells clients to close, waits briefly and stops that same server. The broadcast and notify
 * methods never touch _server: each gets the hub context from GlobalHost and invokes a client-side
 * method by name, either on every client or on the clients selected by a name.
 */
namespace AN.InstrumentManager.UI.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Resources;
    using System.Threading;
    using AN.InstrumentManager.Common.Infos;
    using AN.InstrumentManager.UI.SignalR;
    using global::SignalR;
    using global::SignalR.Hosting.Self;
    using global::SignalR.Hubs;
    using SELROTEC.DDC.DataExchange.Contracts;
    using AN.InstrumentManager.Common.DataEntities;
    using AN.InstrumentManager.Common.Operation;
    public static class SignalRHelper
    {
        /// <summary>
        /// Set by StartServer and cleared by StopServer; null means no server is running, which
        /// StopServer checks before stopping.
        /// </summary>
        private static Server _server;

        public static void ConfigureJsonConvention()
        {
            // Types from these two assemblies, together with the individual types added below,
            // form the sets handed to SignalRContractResolver.
            var assemblies = new HashSet<Assembly>();
            assemblies.Add(typeof(Measurement).Assembly);
            assemblies.Add(typeof(AN.MM.Mix.Process.MixLog).Assembly);

            var types = new HashSet<Type>();
            types.Add(typeof(ClientRegistrationData));
            types.Add(typeof(Driver));
            types.Add(typeof(JsonInstrument));
            types.Add(typeof(MeasurementDataWrapper));
            types.Add(typeof(Reflection));
            types.Add(typeof(SyncWorklistData));
            types.Add(typeof(Worklist));
            types.Add(typeof(WorklistRecord));
            types.Add(typeof(Exception));

            var settings = new Newtonsoft.Json.JsonSerializerSettings()
            {
                ContractResolver = new SignalRContractResolver()
                {
                    AssembliesToInclude = assemblies,
                    TypesToInclude = types,
                }
            };

            JsonNetSerializer serializer = new JsonNetSerializer(settings);
            // The factory returns the same serializer instance on every resolve; it has to be
            // registered before the server starts, which is why StartServer calls this method
            // first.
            GlobalHost.DependencyResolver.Register(typeof(IJsonSerializer), () => serializer);
        }

        public static void StartServer()
        {
            LogHelper.LogInfo("[signalRHelper] <StartServer>", "start");

            try
            {
                ConfigureJsonConvention();

                // If MapHubs or Start throws, _server still holds the new instance; the error is
                // logged and rethrown so the caller sees the failure.
                _server = new Server(SignalRServerInfo.InternalUrl);
                _server.MapHubs();
                _server.Start();

                LogHelper.LogInfo("[signalRHelper] <StartServer>", "signalR server started at '{0}'", SignalRServerInfo.InternalUrl);
            }
            catch (Exception ex)
            {
                LogHelper.LogError("[signalRHelper] <StartServer>", ex, "signalR server failed to start at '{0}'", SignalRServerInfo.InternalUrl);
                throw;
            }

            LogHelper.LogInfo("[signalRHelper] <StartServer>", "finish");
        }

        public static void StopServer()
        {
            LogHelper.LogInfo("[signalRHelper] <StopServer>", "start");

            try
            {
                var hubContext = GetHubContext();
                // Invokes CloseEvent on every connected client of the hub before the server is
                // stopped.
                hubContext.Clients.CloseEvent();

                // this sleep ensures our "close" message is sent before we really close the server
                Thread.Sleep(500);

                if (_server == null)
                {
                    // Returning here skips the "finish" log entry below; a second StopServer call
                    // ends here after still sending CloseEvent.
                    return;
                }

                _server.Stop();
                // Cleared so that a later StartServer creates a fresh server and a later
                // StopServer does not stop this one again.
                _server = null;

                LogHelper.LogInfo("[signalRHelper] <StopServer>", "signalR server at '{0}' stopped", SignalRServerInfo.InternalUrl);
            }
            catch (Exception ex)
            {
                LogHelper.LogError("[signalRHelper] <StopServer>", ex, "signalR server failed to stop '{0}'", SignalRServerInfo.InternalUrl);
                throw;
            }

            LogHelper.LogInfo("[signalRHelper] <StopServer>", "finish");
        }

        public static void BroadcastConnectionChanged(JsonInstrument instrument)
        {
            LogHelper.LogInfo("[signalRHelper] <BroadcastConnectionChanged>", "start");

            var hubContext = GetHubContext();
            // Clients is dynamic, so ConnectionChangedEvent is resolved by name at run time and
            // sent to every client, with the instrument serialized by the serializer set in
            // ConfigureJsonConvention.
            hubContext.Clients.ConnectionChangedEvent(instrument);

            LogHelper.LogInfo("[signalRHelper] <BroadcastConnectionChanged>", "finish");
        }

        public static void NotifySync(string clientName, string message)
        {
            LogHelper.LogInfo("[signalRHelper] <NotifySync-client>", "start");

            var hubContext = GetHubContext();
            // The indexer limits the call to the recipients SignalR resolves for clientName
            // instead of all clients; Notify(clientName, message) targets clients the same way
            // with NotifyEvent.
            hubContext.Clients[clientName].NotifySyncEvent(message);

            LogHelper.LogInfo("[signalRHelper] <NotifySync-client>", "finish");
        }

        public static void Notify(string message)
        {
            LogHelper.LogInfo("[signalRHelper] <Notify>", "start");

            var hubContext = GetHubContext();
            hubContext.Clients.NotifyEvent(message);
            LogHelper.LogInfo("[signalRHelper] <Notify>", "finish");
        }

        public static void Notify(string clientName, string message)
        {
            LogHelper.LogInfo("[signalRHelper] <Notify-client>", "start");

            var hubContext = GetHubContext();
            hubContext.Clients[clientName].NotifyEvent(message);
            LogHelper.LogInfo("[signalRHelper] <Notify-client>", "finish");
        }

        private static IHubContext GetHubContext()
        {
            // Gives the hub's connection context from outside any hub call, which is how these
            // static methods reach clients.
            return GlobalHost.ConnectionManager.GetHubContext<InstrumentManagerHub>();
        }
    }
}
