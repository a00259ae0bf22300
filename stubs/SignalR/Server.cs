// Stand-in for the SignalR 2 server (Microsoft.AspNet.SignalR, not served here): hubs derive
// Microsoft.AspNet.SignalR.Hub and are reached under the path MapSignalR gives, with the protocol
// described in HubBus.cs.
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Newtonsoft.Json;
using SignalR.Hubs;
using SignalR.Infrastructure;

namespace Microsoft.AspNet.SignalR
{
    public abstract class Hub : IBusHub
    {
        public IHubCallerConnectionContext<dynamic> Clients { get; private set; }

        public HubCallerContext Context { get; private set; }

        public virtual Task OnConnected()
        {
            return Task.FromResult(0);
        }

        public virtual Task OnReconnected()
        {
            return Task.FromResult(0);
        }

        void IBusHub.Attach(HubBus bus, string hubName, string connectionId)
        {
            Clients = new HubConnectionContext(bus, hubName, connectionId);
            Context = new HubCallerContext(connectionId);
        }

        Task IBusHub.Connected(bool reconnected)
        {
            return reconnected ? OnReconnected() : OnConnected();
        }
    }

    public interface IHubContext
    {
        IHubConnectionContext<dynamic> Clients { get; }
    }

    public class HubConfiguration
    {
    }

    public interface IConfigurationManager
    {
        /// <summary>
        /// A connection that has not polled for this long is dropped.
        /// </summary>
        TimeSpan DisconnectTimeout { get; set; }
    }

    public class ConnectionManager
    {
        private readonly HubBus _bus;

        internal ConnectionManager(HubBus bus)
        {
            _bus = bus;
        }

        public IHubContext GetHubContext<T>() where T : Hub
        {
            return new HubContext(new HubConnectionContext(_bus, typeof(T).Name, null));
        }

        private sealed class HubContext : IHubContext
        {
            public HubContext(IHubConnectionContext<dynamic> clients)
            {
                Clients = clients;
            }

            public IHubConnectionContext<dynamic> Clients { get; }
        }
    }

    public static class GlobalHost
    {
        private static readonly JsonSerializer _defaultSerializer = new JsonSerializer();

        public static global::SignalR.DefaultDependencyResolver DependencyResolver { get; } = new global::SignalR.DefaultDependencyResolver();

        public static IConfigurationManager Configuration { get; } = new ConfigurationManager();

        internal static HubBus Bus { get; } = new HubBus(typeof(Hub), true, () => Configuration.DisconnectTimeout, Serialize,
            (token, type) => token.ToObject(type, Serializer));

        public static ConnectionManager ConnectionManager { get; } = new ConnectionManager(Bus);

        private static JsonSerializer Serializer => DependencyResolver.Resolve(typeof(JsonSerializer)) as JsonSerializer ?? _defaultSerializer;

        private static string Serialize(object value)
        {
            var writer = new StringWriter(CultureInfo.InvariantCulture);
            Serializer.Serialize(writer, value);
            return writer.ToString();
        }

        private sealed class ConfigurationManager : IConfigurationManager
        {
            /// <summary>
            /// Any value is accepted here, while SignalR's own setter throws
            /// ArgumentOutOfRangeException for a timeout under six seconds.
            /// </summary>
            public TimeSpan DisconnectTimeout { get; set; } = TimeSpan.FromSeconds(30);
        }
    }
}

namespace Microsoft.AspNet.SignalR.Hubs
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class HubMethodNameAttribute : Attribute
    {
        public HubMethodNameAttribute(string methodName)
        {
            MethodName = methodName;
        }

        public string MethodName { get; }
    }

    public interface IHubConnectionContext<T>
    {
        T All { get; }
    }

    public interface IHubCallerConnectionContext<T> : IHubConnectionContext<T>
    {
        T Caller { get; }
    }

    internal sealed class HubConnectionContext : IHubCallerConnectionContext<object>
    {
        public HubConnectionContext(HubBus bus, string hubName, string connectionId)
        {
            All = new ClientProxy(bus, hubName, Target.All, null, connectionId);
            Caller = new ClientProxy(bus, hubName, Target.Connection, connectionId, connectionId);
        }

        public object All { get; }

        public object Caller { get; }
    }
}

namespace Owin
{
    public static class OwinExtensions
    {
        /// <summary>
        /// Serves the SignalR 2 hubs under path.
        /// </summary>
        public static IAppBuilder MapSignalR(this IAppBuilder app, string path, HubConfiguration configuration)
        {
            // The configuration argument is ignored in this stub, whereas SignalR applies its
            // settings, such as the resolver, to the hubs it maps.
            GlobalHost.Bus.MapHubs();
            return app.Use((request, next) => GlobalHost.Bus.HandleAsync(request, path, next));
        }
    }
}
