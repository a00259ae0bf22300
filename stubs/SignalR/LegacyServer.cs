// Stand-in for the old SignalR server (namespaces SignalR, SignalR.Hubs, SignalR.Hosting.Self; not
// served here): hubs derive SignalR.Hubs.Hub and are reached under {url}signalr with the protocol
// described in HubBus.cs.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Owin.Hosting.Services;
using Newtonsoft.Json;
using SignalR.Hubs;
using SignalR.Infrastructure;

namespace SignalR
{
    public class DefaultDependencyResolver
    {
        private readonly ConcurrentDictionary<Type, Func<object>> _activators = new ConcurrentDictionary<Type, Func<object>>();

        public void Register(Type serviceType, Func<object> activator)
        {
            _activators[serviceType] = activator;
        }

        internal object Resolve(Type serviceType)
        {
            // Only types registered here resolve, and anything else gives null, while SignalR's
            // own resolver already holds its default services.
            return _activators.TryGetValue(serviceType, out var activator) ? activator() : null;
        }
    }

    public interface IJsonSerializer
    {
        string Stringify(object value);

        object Parse(string json, Type targetType);
    }

    public class JsonNetSerializer : IJsonSerializer
    {
        private readonly JsonSerializer _serializer;

        public JsonNetSerializer(JsonSerializerSettings settings)
        {
            _serializer = JsonSerializer.Create(settings);
        }

        public string Stringify(object value)
        {
            var writer = new StringWriter();
            _serializer.Serialize(writer, value);
            return writer.ToString();
        }

        public object Parse(string json, Type targetType)
        {
            return _serializer.Deserialize(new JsonTextReader(new StringReader(json)), targetType);
        }
    }

    public class ConnectionManager
    {
        private readonly HubBus _bus;

        internal ConnectionManager(HubBus bus)
        {
            _bus = bus;
        }

        /// <summary>
        /// For calls on the hub's clients from outside a hub call.
        /// </summary>
        public IHubContext GetHubContext<T>() where T : Hub
        {
            return new HubContext(new ClientProxy(_bus, typeof(T).Name, Target.All, null, null));
        }
    }

    public static class GlobalHost
    {
        private static readonly IJsonSerializer _defaultSerializer = new JsonNetSerializer(new JsonSerializerSettings());

        public static DefaultDependencyResolver DependencyResolver { get; } = new DefaultDependencyResolver();

        internal static HubBus Bus { get; } = new HubBus(typeof(Hub), false, () => TimeSpan.FromSeconds(30),
            value => Serializer.Stringify(value), (token, type) => Serializer.Parse(token.ToString(Formatting.None), type));

        public static ConnectionManager ConnectionManager { get; } = new ConnectionManager(Bus);

        private static IJsonSerializer Serializer => DependencyResolver.Resolve(typeof(IJsonSerializer)) as IJsonSerializer ?? _defaultSerializer;
    }
}

namespace SignalR.Hubs
{
    public abstract class Hub : IBusHub
    {
        /// <summary>
        /// All clients of this hub; [name] or Group(name) for a connection or group, Caller for the
        /// caller.
        /// </summary>
        public dynamic Clients { get; private set; }

        /// <summary>
        /// Only method calls on the caller reach it here, while SignalR's old Caller also carries
        /// state properties that the client sets and reads back.
        /// </summary>
        public dynamic Caller { get; private set; }

        public HubCallerContext Context { get; private set; }

        public GroupManager Groups { get; private set; }

        void IBusHub.Attach(HubBus bus, string hubName, string connectionId)
        {
            Clients = new ClientProxy(bus, hubName, Target.All, null, connectionId);
            Caller = new ClientProxy(bus, hubName, Target.Connection, connectionId, connectionId);
            Context = new HubCallerContext(connectionId);
            Groups = new GroupManager(bus);
        }

        Task IBusHub.Connected(bool reconnected)
        {
            return Task.FromResult(0);
        }
    }

    public class HubCallerContext
    {
        internal HubCallerContext(string connectionId)
        {
            ConnectionId = connectionId;
        }

        public string ConnectionId { get; }
    }

    /// <summary>
    /// Only Add is offered here, while SignalR's group manager can also remove a connection from a
    /// group.
    /// </summary>
    public class GroupManager
    {
        private readonly HubBus _bus;

        internal GroupManager(HubBus bus)
        {
            _bus = bus;
        }

        public Task Add(string connectionId, string groupName)
        {
            _bus.AddToGroup(connectionId, groupName);
            return Task.FromResult(0);
        }
    }

    public interface IHubContext
    {
        dynamic Clients { get; }
    }

    /// <summary>
    /// Public, as callers reach it through dynamic.
    /// </summary>
    public sealed class HubContext : IHubContext
    {
        internal HubContext(dynamic clients)
        {
            Clients = clients;
        }

        public dynamic Clients { get; }
    }
}

namespace SignalR.Hosting.Self
{
    public class Server
    {
        private readonly string _url;
        private Func<HttpRequestMessage, Task<HttpResponseMessage>> _app = request => Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotFound));
        private ListenerHost _host;

        public Server(string url)
        {
            _url = url;
        }

        /// <summary>
        /// Serves the hubs under {url}signalr.
        /// </summary>
        public void MapHubs()
        {
            GlobalHost.Bus.MapHubs();
            _app = request => GlobalHost.Bus.HandleAsync(request, "/signalr", () => Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotFound)));
        }

        public void Start()
        {
            _host = new ListenerHost(_url, _app);
        }

        public void Stop()
        {
            _host?.Dispose();
            _host = null;
        }
    }
}
