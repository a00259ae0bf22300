// Stand-in for the hub dispatching of SignalR (both the SignalR 2 server and the old one; neither is
// served here). It speaks a small protocol of its own, not SignalR's; the stand-in client
// (SignalR.Client.Hubs) speaks it too. Under a base path ({url}signalr2 for MapSignalR("/signalr2"),
// {InternalUrl}signalr for the old server's MapHubs):
//   POST {base}/connect?hubs=hubA,hubB[&connectionId=id]
//        -> 200, JSON string: the connection id. The connection receives what hubA and hubB send to
//        all clients. With a connectionId (a client that lost its connection) that id is taken up
//        again. SignalR 2 hubs get OnConnected (OnReconnected with a connectionId).
//   GET  {base}/poll?connectionId=id
//        -> 200, JSON array of the client calls queued for the connection, [{"hub":..,"method":..,
//        "args":[..]}], waiting up to 2 s for one; 404 for an unknown or timed-out connection.
//   POST {base}/disconnect?connectionId=id -> 200.
//   POST {base}/{hub}/{method}?connectionId=id, body: JSON array of the arguments
//        -> 200, the method's result (a Task awaited) as JSON, "null" for none; 404 for an unknown hub
//        or method; 500 with the error message as a JSON string when the method throws.
// Hub and method names are matched ignoring case; a method by its name or [HubMethodName] and its
// number of arguments. Results, arguments and client calls go through the JSON serializer registered
// with GlobalHost.DependencyResolver.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SignalR.Infrastructure
{
    /// <summary>
    /// Implemented by the hub base classes so that the bus can hand a hub its connection.
    /// </summary>
    internal interface IBusHub
    {
        void Attach(HubBus bus, string hubName, string connectionId);

        Task Connected(bool reconnected);
    }

    internal sealed class Connection
    {
        private readonly List<string> _messages = new List<string>();
        private readonly SemaphoreSlim _signal = new SemaphoreSlim(0);

        public Connection(string id, IEnumerable<string> hubs)
        {
            Id = id;
            Hubs = new HashSet<string>(hubs, StringComparer.OrdinalIgnoreCase);
            LastSeen = DateTime.UtcNow;
        }

        public string Id { get; }

        public HashSet<string> Hubs { get; }

        public DateTime LastSeen { get; private set; }

        public void Enqueue(string message)
        {
            lock (_messages)
            {
                _messages.Add(message);
            }
            _signal.Release();
        }

        public async Task<List<string>> TakeAsync(TimeSpan wait)
        {
            var end = DateTime.UtcNow + wait;
            while (true)
            {
                lock (_messages)
                {
                    var left = end - DateTime.UtcNow;
                    if (_messages.Count > 0 || left <= TimeSpan.Zero)
                    {
                        var taken = new List<string>(_messages);
                        _messages.Clear();
                        LastSeen = DateTime.UtcNow;
                        return taken;
                    }
                }
                await _signal.WaitAsync(end - DateTime.UtcNow < TimeSpan.Zero ? TimeSpan.Zero : end - DateTime.UtcNow).ConfigureAwait(false);
            }
        }

        public void Touch()
        {
            LastSeen = DateTime.UtcNow;
        }
    }

    internal enum Target
    {
        All,
        Connection,
        Named
    }

    internal sealed class HubBus
    {
        private static readonly TimeSpan PollWait = TimeSpan.FromSeconds(2);

        private readonly Type _hubBase;
        private readonly bool _lifecycle;
        private readonly Func<TimeSpan> _disconnectTimeout;
        private readonly Func<object, string> _serialize;
        private readonly Func<JToken, Type, object> _deserialize;
        private readonly ConcurrentDictionary<string, Connection> _connections = new ConcurrentDictionary<string, Connection>();
        private readonly ConcurrentDictionary<string, HashSet<string>> _groups = new ConcurrentDictionary<string, HashSet<string>>();
        private readonly ConcurrentDictionary<string, Type> _hubs = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        /// <param name="hubBase">Hubs are the concrete public classes derived from it.</param>
        /// <param name="lifecycle">Whether hubs get OnConnected/OnReconnected.</param>
        public HubBus(Type hubBase, bool lifecycle, Func<TimeSpan> disconnectTimeout, Func<object, string> serialize, Func<JToken, Type, object> deserialize)
        {
            _hubBase = hubBase;
            _lifecycle = lifecycle;
            _disconnectTimeout = disconnectTimeout;
            _serialize = serialize;
            _deserialize = deserialize;
        }

        /// <summary>
        /// Finds the hubs in the loaded assemblies.
        /// </summary>
        public void MapHubs()
        {
            foreach (var type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(WebApp.LoadableTypes)
                .Where(t => IsHub(t)))
            {
                _hubs[type.Name] = type;
            }
        }

        private bool IsHub(Type type)
        {
            try
            {
                return type.IsPublic && !type.IsAbstract && _hubBase.IsAssignableFrom(type);
            }
            catch (TypeLoadException)
            {
                // A type whose base can't be loaded here (WPF under Mono) is no hub.
                return false;
            }
        }

        public void AddToGroup(string connectionId, string groupName)
        {
            var members = _groups.GetOrAdd(groupName, _ => new HashSet<string>());
            lock (members)
            {
                members.Add(connectionId);
            }
        }

        /// <summary>
        /// Queues a client call: to the connections on the hub (All), to one connection, or to a
        /// connection or group by name (Named).
        /// </summary>
        public void Send(string hub, Target target, string key, string method, object[] args)
        {
            var message = _serialize(new { hub, method, args });
            DropTimedOut();
            IEnumerable<Connection> connections;
            switch (target)
            {
                case Target.All:
                    connections = _connections.Values.Where(c => c.Hubs.Contains(hub));
                    break;
                default:
                    var ids = new HashSet<string> { key };
                    if (target == Target.Named && _groups.TryGetValue(key, out var members))
                    {
                        lock (members)
                        {
                            ids.UnionWith(members);
                        }
                    }
                    connections = ids.Select(id => _connections.TryGetValue(id, out var c) ? c : null).Where(c => c != null);
                    break;
            }
            foreach (var connection in connections)
            {
                connection.Enqueue(message);
            }
        }

        /// <summary>
        /// The middleware under the base path.
        /// </summary>
        public async Task<HttpResponseMessage> HandleAsync(HttpRequestMessage request, string basePath, Func<Task<HttpResponseMessage>> next)
        {
            var path = request.RequestUri.AbsolutePath;
            if (!path.Equals(basePath, StringComparison.OrdinalIgnoreCase) && !path.StartsWith(basePath + "/", StringComparison.OrdinalIgnoreCase))
            {
                return await next().ConfigureAwait(false);
            }
            var parts = path.Substring(basePath.Length).Trim('/').Split('/');
            var query = ParseQuery(request.RequestUri.Query);
            query.TryGetValue("connectionId", out var connectionId);
            connectionId = string.IsNullOrEmpty(connectionId) ? null : connectionId;
            if (parts.Length == 1 && parts[0] == "connect" && request.Method == HttpMethod.Post)
            {
                query.TryGetValue("hubs", out var hubs);
                return Json(HttpStatusCode.OK, JsonConvert.SerializeObject(await ConnectAsync((hubs ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), connectionId).ConfigureAwait(false)));
            }
            if (parts.Length == 1 && parts[0] == "poll" && request.Method == HttpMethod.Get)
            {
                if (connectionId == null || !_connections.TryGetValue(connectionId, out var connection))
                {
                    return new HttpResponseMessage(HttpStatusCode.NotFound);
                }
                return Json(HttpStatusCode.OK, "[" + string.Join(",", await connection.TakeAsync(PollWait).ConfigureAwait(false)) + "]");
            }
            if (parts.Length == 1 && parts[0] == "disconnect" && request.Method == HttpMethod.Post)
            {
                if (connectionId != null)
                {
                    _connections.TryRemove(connectionId, out _);
                }
                return new HttpResponseMessage(HttpStatusCode.OK);
            }
            if (parts.Length == 2 && request.Method == HttpMethod.Post)
            {
                var body = request.Content == null ? null : await request.Content.ReadAsStringAsync().ConfigureAwait(false);
                return await InvokeAsync(parts[0], parts[1], connectionId, string.IsNullOrWhiteSpace(body) ? new JArray() : JArray.Parse(body)).ConfigureAwait(false);
            }
            return new HttpResponseMessage(HttpStatusCode.NotFound);
        }

        private async Task<string> ConnectAsync(string[] hubs, string connectionId)
        {
            var reconnected = connectionId != null;
            var connection = new Connection(connectionId ?? Guid.NewGuid().ToString(), hubs);
            _connections[connection.Id] = connection;
            if (_lifecycle)
            {
                foreach (var hubType in hubs.Select(FindHub).Where(t => t != null))
                {
                    var hub = CreateHub(hubType, connection.Id);
                    try
                    {
                        await hub.Connected(reconnected).ConfigureAwait(false);
                    }
                    finally
                    {
                        (hub as IDisposable)?.Dispose();
                    }
                }
            }
            return connection.Id;
        }

        private async Task<HttpResponseMessage> InvokeAsync(string hubName, string methodName, string connectionId, JArray args)
        {
            var hubType = FindHub(hubName);
            var method = hubType?.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m =>
                !m.IsSpecialName && !m.GetBaseDefinition().DeclaringType.IsAssignableFrom(_hubBase) && m.Name != nameof(IDisposable.Dispose)
                && MethodName(m).Equals(methodName, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == args.Count);
            if (method == null)
            {
                return Json(HttpStatusCode.NotFound, JsonConvert.SerializeObject("No method " + methodName + " with " + args.Count + " arguments on hub " + hubName));
            }
            if (connectionId != null && _connections.TryGetValue(connectionId, out var connection))
            {
                connection.Touch();
            }
            IBusHub hub = null;
            try
            {
                hub = CreateHub(hubType, connectionId);
                var parameters = method.GetParameters().Select((p, i) => _deserialize(args[i], p.ParameterType)).ToArray();
                var result = method.Invoke(hub, parameters);
                while (result is Task task)
                {
                    await task.ConfigureAwait(false);
                    var type = task.GetType();
                    result = type.IsGenericType && type.GetGenericArguments()[0].Name != "VoidTaskResult" ? type.GetProperty("Result").GetValue(task) : null;
                }
                return Json(HttpStatusCode.OK, _serialize(result));
            }
            catch (Exception e)
            {
                while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                return Json(HttpStatusCode.InternalServerError, JsonConvert.SerializeObject(e.Message));
            }
            finally
            {
                // SignalR 2 disposes a hub after its call; the old server does not.
                if (_lifecycle)
                {
                    (hub as IDisposable)?.Dispose();
                }
            }
        }

        private IBusHub CreateHub(Type hubType, string connectionId)
        {
            var hub = (IBusHub)Activator.CreateInstance(hubType);
            hub.Attach(this, hubType.Name, connectionId);
            return hub;
        }

        private Type FindHub(string name)
        {
            if (!_hubs.ContainsKey(name))
            {
                // hubs in an assembly loaded since
                MapHubs();
            }
            return _hubs.TryGetValue(name, out var type) ? type : null;
        }

        private static string MethodName(MethodInfo method)
        {
            return method.GetCustomAttribute<HubMethodNameAttribute>()?.MethodName ?? method.Name;
        }

        private void DropTimedOut()
        {
            var oldest = DateTime.UtcNow - _disconnectTimeout() - PollWait;
            foreach (var connection in _connections.Values.Where(c => c.LastSeen < oldest))
            {
                _connections.TryRemove(connection.Id, out _);
            }
        }

        private static Dictionary<string, string> ParseQuery(string query)
        {
            return query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(new[] { '=' }, 2))
                .GroupBy(p => Uri.UnescapeDataString(p[0]), StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => Uri.UnescapeDataString(g.First().Length > 1 ? g.First()[1].Replace('+', ' ') : ""), StringComparer.OrdinalIgnoreCase);
        }

        private static HttpResponseMessage Json(HttpStatusCode status, string json)
        {
            return new HttpResponseMessage(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
        }
    }
}
