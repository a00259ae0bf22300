// Stand-in for the old SignalR client (SignalR.Client.Hubs, not served here). It speaks the protocol
// described in HubBus.cs under {url}signalr: Start connects for the hubs it has proxies for and polls
// for client calls, which go to the handlers registered with On.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SignalR.Client.Hubs
{
    public interface IHubProxy
    {
        Task Invoke(string method, params object[] args);

        Task<T> Invoke<T>(string method, params object[] args);

        void On(string eventName, Action onData);

        void On<T>(string eventName, Action<T> onData);
    }

    public class HubConnection
    {
        private readonly HttpClient _client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private readonly Dictionary<string, HubProxy> _proxies = new Dictionary<string, HubProxy>(StringComparer.OrdinalIgnoreCase);
        private readonly string _baseUrl;
        private CancellationTokenSource _polling;

        public HubConnection(string url)
        {
            _baseUrl = url.TrimEnd('/') + "/signalr/";
        }

        internal string ConnectionId { get; private set; }

        public IHubProxy CreateProxy(string hubName)
        {
            var proxy = new HubProxy(this, hubName);
            _proxies[hubName] = proxy;
            return proxy;
        }

        public async Task Start()
        {
            await ConnectAsync().ConfigureAwait(false);
            _polling = new CancellationTokenSource();
            var _ = PollAsync(_polling.Token);
        }

        public void Stop()
        {
            _polling?.Cancel();
            try
            {
                _client.PostAsync(_baseUrl + "disconnect?connectionId=" + Uri.EscapeDataString(ConnectionId ?? ""), null).Wait();
            }
            catch (Exception)
            {
                // the server has gone already
            }
        }

        internal async Task<string> SendAsync(string path, object[] args, CancellationToken cancellation = default)
        {
            var content = args == null ? null : new StringContent(JsonConvert.SerializeObject(args), Encoding.UTF8, "application/json");
            var separator = path.Contains("?") ? "&" : "?";
            using (var response = await _client.PostAsync(_baseUrl + path + separator + "connectionId=" + Uri.EscapeDataString(ConnectionId ?? ""), content, cancellation).ConfigureAwait(false))
            {
                var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    throw new InvalidOperationException(body.StartsWith("\"") ? JsonConvert.DeserializeObject<string>(body) : response.ReasonPhrase);
                }
                return body;
            }
        }

        /// <summary>
        /// Connects, or takes up the connection id again after the server dropped it.
        /// </summary>
        private async Task ConnectAsync(CancellationToken cancellation = default)
        {
            ConnectionId = JsonConvert.DeserializeObject<string>(await SendAsync("connect?hubs=" + Uri.EscapeDataString(string.Join(",", _proxies.Keys)), null, cancellation).ConfigureAwait(false));
        }

        private async Task PollAsync(CancellationToken cancellation)
        {
            while (!cancellation.IsCancellationRequested)
            {
                try
                {
                    using (var response = await _client.GetAsync(_baseUrl + "poll?connectionId=" + Uri.EscapeDataString(ConnectionId), cancellation).ConfigureAwait(false))
                    {
                        if (response.StatusCode == HttpStatusCode.NotFound)
                        {
                            await ConnectAsync(cancellation).ConfigureAwait(false);
                            continue;
                        }
                        response.EnsureSuccessStatusCode();
                        foreach (var message in JArray.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false)))
                        {
                            if (_proxies.TryGetValue((string)message["hub"], out var proxy))
                            {
                                proxy.Receive((string)message["method"], (JArray)message["args"]);
                            }
                        }
                    }
                }
                catch (Exception) when (!cancellation.IsCancellationRequested)
                {
                    // the server is away for now: try again
                    await Task.Delay(500).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
            }
        }
    }

    internal sealed class HubProxy : IHubProxy
    {
        private readonly HubConnection _connection;
        private readonly string _hubName;
        private readonly Dictionary<string, Action<JArray>> _handlers = new Dictionary<string, Action<JArray>>(StringComparer.OrdinalIgnoreCase);

        public HubProxy(HubConnection connection, string hubName)
        {
            _connection = connection;
            _hubName = hubName;
        }

        public Task Invoke(string method, params object[] args)
        {
            return Invoke<object>(method, args);
        }

        public async Task<T> Invoke<T>(string method, params object[] args)
        {
            var result = await _connection.SendAsync(Uri.EscapeDataString(_hubName) + "/" + Uri.EscapeDataString(method), args).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<T>(result);
        }

        /// <summary>
        /// A second On for the same event name replaces the handler registered before it, while
        /// SignalR's client adds the new handler so that both run.
        /// </summary>
        public void On(string eventName, Action onData)
        {
            _handlers[eventName] = args => onData();
        }

        public void On<T>(string eventName, Action<T> onData)
        {
            _handlers[eventName] = args => onData(args.Count > 0 ? args[0].ToObject<T>() : default(T));
        }

        internal void Receive(string method, JArray args)
        {
            if (_handlers.TryGetValue(method, out var handler))
            {
                handler(args);
            }
        }
    }
}
