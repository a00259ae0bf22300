/*
 * Connects to a hub server over plain HTTP. The constructor posts a connect request that names the
 * hubs, keeps the returned connection id, and then starts a background loop that long-polls for
 * calls the server sends to this connection. Invoke posts a hub method with its arguments as a
 * JSON array and returns the parsed reply. WaitFor takes received calls out of a shared list,
 * which the poll loop fills under the same lock and pulses. Dispose stops the loop and sends a
 * disconnect.
 */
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

namespace AN.InstrumentManager.UI.Tests
{
    /// <summary>
    /// A web client of the program's hubs: speaks the SignalR stand-in's protocol (stubs/SignalR/HubBus.cs)
    /// under a base path, invokes hub methods and collects the client calls the hubs send it.
    /// </summary>
    internal sealed class HubClient : IDisposable
    {
        /// <summary>
        /// One client serves both the blocking posts and the poll loop. The 30 s timeout bounds
        /// every request, so a poll the server holds longer fails and is retried after a short
        /// delay.
        /// </summary>
        private readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        /// <summary>
        /// Holds the received calls, each an object with "method" and "args". Access is guarded by
        /// locking the list itself, which is also the monitor that WaitFor sleeps on.
        /// </summary>
        private readonly List<JObject> _calls = new List<JObject>();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly string _base;

        public HubClient(string basePath, params string[] hubs)
        {
            _base = basePath.TrimEnd('/') + "/";
            // Posted with no content; the reply body is cast straight to the connection id string.
            ConnectionId = (string)Post("connect?hubs=" + string.Join(",", hubs), null).Body;
            // Started only after ConnectionId is set, because the poll URL carries it.
            Task.Run(Poll);
        }

        public string ConnectionId { get; }

        /// <summary>The method's result; an InvalidOperationException with the hub's message when it fails.</summary>
        public JToken Invoke(string hub, string method, params object[] args)
        {
            var (status, body) = Post(hub + "/" + method + "?connectionId=" + ConnectionId, args);
            if (status != HttpStatusCode.OK)
            {
                throw new InvalidOperationException(status + ": " + body);
            }

            return body;
        }

        /// <summary>The arguments of the next call of the method (matching if given) the hubs sent this client.</summary>
        public JArray WaitFor(string method, Func<JArray, bool> matching = null, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (_calls)
            {
                while (true)
                {
                    // Method names match case-insensitively, and the first match in arrival order
                    // wins, so repeated calls of one method come back one per WaitFor.
                    var call = _calls.FirstOrDefault(c => string.Equals((string)c["method"], method, StringComparison.OrdinalIgnoreCase) && (matching == null || matching((JArray)c["args"])));
                    if (call != null)
                    {
                        _calls.Remove(call);
                        return (JArray)call["args"];
                    }

                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                    {
                        throw new TimeoutException("no " + method + " among " + string.Join(",", _calls.Select(c => c["method"])));
                    }

                    // Releases the lock while waiting so Poll can add calls, wakes on PulseAll or
                    // when the remaining time runs out, then searches again.
                    Monitor.Wait(_calls, left);
                }
            }
        }

        private (HttpStatusCode Status, JToken Body) Post(string path, object[] args)
        {
            var content = args == null ? null : new StringContent(JsonConvert.SerializeObject(args), Encoding.UTF8, "application/json");
            using (var response = _http.PostAsync(_base + path, content).Result)
            {
                var body = response.Content.ReadAsStringAsync().Result;
                // An empty body becomes a null token rather than a parse error.
                return (response.StatusCode, string.IsNullOrEmpty(body) ? null : JToken.Parse(body));
            }
        }

        private async Task Poll()
        {
            while (!_stop.IsCancellationRequested)
            {
                try
                {
                    // Each reply is a JSON array of call objects; an empty array just loops to
                    // poll again.
                    var calls = JArray.Parse(await _http.GetStringAsync(_base + "poll?connectionId=" + ConnectionId).ConfigureAwait(false));
                    lock (_calls)
                    {
                        _calls.AddRange(calls.Cast<JObject>());
                        Monitor.PulseAll(_calls);
                    }
                }
                catch (Exception)
                {
                    // Any failure, including a timeout or the cancellation from Dispose, waits 100
                    // ms and loops until stop is requested.
                    await Task.Delay(100).ConfigureAwait(false);
                }
            }
        }

        public void Dispose()
        {
            _stop.Cancel();
            Post("disconnect?connectionId=" + ConnectionId, null);
            // Aborts a poll that is still in flight after the stop flag is set.
            _http.CancelPendingRequests();
        }
    }
}
