/*
 * Hosts a self-hosted SignalR server at SignalRServerInfo.InternalUrl and pushes events to its
 * clients through the InstrumentManagerHub context. StartServer first registers a JSON serializer
 * with GlobalHost so the selected models use camelCase names. It then maps hubs and starts the
 * server kept in the static _server field. The broadcast and notify methods fetch the hub context
 * on each call and invoke client-side handlers by name, and StopServer tells clients to close
 * before it stops and clears the server.
 */
using System;
using System.Collections.Generic;
using AN.InstrumentManager.UI.SignalR;
using Newtonsoft.Json;
using SignalR;
using SignalR.Hosting.Self;
using System.Reflection;
using System.Threading;
using AN.InstrumentManager.Common.DataEntities;
using GalaSoft.MvvmLight.Ioc;
using ILogger = AN.IM.Shared.Logger.ILogger;
using SELROTEC.DDC.DataExchange.Contracts;
using AN.InstrumentManager.Common.Infos;
using AN.MM.Mix.Process;
using IHubContext = SignalR.Hubs.IHubContext;

namespace AN.InstrumentManager.UI.Helpers
{
    public static class SignalRLegacyHelper
    {
        private static Server _server;

        /// <summary>
        /// This must run before the server sends anything, because the serializer is taken from
        /// GlobalHost's dependency resolver.
        /// </summary>
        public static void ConfigureJsonConvention()
        {
            // Every type from these two assemblies gets camelCase names; the set below adds single
            // types from elsewhere, including Exception.
            var assemblies = new HashSet<Assembly>
            {
                typeof(Measurement).Assembly,
                typeof(MixLog).Assembly
            };

            var types = new HashSet<Type>
            {
                typeof(ClientRegistrationData),
                typeof(Driver),
                typeof(JsonInstrument),
                typeof(MeasurementDataWrapper),
                typeof(Reflection),
                typeof(SyncWorklistData),
                typeof(Worklist),
                typeof(WorklistRecord),
                typeof(Exception)
            };            

            var jsonSerializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new SignalRLegacyContractResolver
                {
                    AssembliesToInclude = assemblies,
                    TypesToInclude = types
                },
            };

            var signalRSerializer = new JsonNetSerializer(jsonSerializerSettings);

            // The factory hands out the same serializer instance on every resolve.
            GlobalHost.DependencyResolver.Register(
                typeof(IJsonSerializer),
                () => signalRSerializer
            );
        }

        public static void StartServer(ILogger logger)
        {
            try
            {
                ConfigureJsonConvention();

                _server = new Server(SignalRServerInfo.InternalUrl);
                _server.MapHubs();
                _server.Start();

                logger.LogInfo("signalR server started at '" + SignalRServerInfo.InternalUrl + "'");
            }
            catch (Exception e)
            {
                logger.LogError(e.Message, e);
                // The exception is rethrown after logging, so the caller learns that the server
                // did not start.
                throw;
            }
        }

        public static void StopServer(ILogger logger)
        {
            try
            {
                var hub = GetHubContext();
                // The close event goes through the hub even when no server was started. The sleep
                // gives the event time to go out before the server stops.
                hub.Clients.CloseEvent();
                Thread.Sleep(500);
                if (_server == null)
                {
                    return;
                }

                _server.Stop();

                // With the field cleared, a second StopServer call still sends the close event but
                // then returns without stopping anything.
                _server = null;

                logger.LogInfo("signalR server at '" + SignalRServerInfo.InternalUrl + "' stopped");
            }
            catch (Exception e)
            {
                logger.LogError(e.Message, e);
                throw;
            }
        }

        public static void BroadcastConnectionChanged(JsonInstrument instrument)
        {
            // With dynamic, the event name is bound at run time: ConnectionChangedEvent is invoked
            // on all clients, with the instrument serialized by the registered serializer.
            dynamic hub = GetHubContext();

            hub.Clients.ConnectionChangedEvent(instrument);
        }

        public static void NotifySync(string clientName, string message)
        {
            dynamic hub = GetHubContext();
            // Indexing Clients by clientName sends only to the connections addressed by that name,
            // not to all clients.
            hub.Clients[clientName].NotifySyncEvent(message);
        }

        public static void Notify(string message)
        {
            dynamic hub = GetHubContext();
            hub.Clients.NotifyEvent(message);
        }

        public static void Notify(string clientName, string message)
        {
            dynamic hub = GetHubContext();
            hub.Clients[clientName].NotifyEvent(message);
        }

        #region Helper methods

        private static IHubContext GetHubContext()
        {
            return GlobalHost.ConnectionManager.GetHubContext<InstrumentManagerHub>();
        }

        #endregion
    }
}
