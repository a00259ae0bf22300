// Stand-in for Microsoft.Owin.Hosting (OWIN self-host over HttpListener, not served here).
// WebApp.Start(url) listens with HttpListener on the url's port on 127.0.0.1 over plain HTTP (TLS and
// the DNS name are machine setup) and presents each request to the pipeline under the url it was
// started with.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Owin.Hosting.Services;
using Owin;

// the SignalR stand-in finds hubs the way WebApp finds Startup
[assembly: InternalsVisibleTo("SignalR")]

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        /// <summary>
        /// Builds the pipeline with the application's Startup class (the public class named Startup
        /// with Configuration(IAppBuilder)) and starts listening; Dispose stops it.
        /// </summary>
        public static IDisposable Start(string url)
        {
            var startupType = FindStartup();
            var app = new AppBuilder();
            startupType.GetMethod("Configuration", new[] { typeof(IAppBuilder) })
                .Invoke(Activator.CreateInstance(startupType), new object[] { app });
            return new ListenerHost(url, app.Build());
        }

        private static Type FindStartup()
        {
            var entry = Assembly.GetEntryAssembly();
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == entry ? 0 : 1);
            // Only a public class named Startup is considered here, while Katana's own discovery
            // first looks at an OwinStartup attribute and the owin:AppStartup app setting.
            var startup = assemblies.SelectMany(LoadableTypes).FirstOrDefault(t =>
                t.Name == "Startup" && t.IsPublic && t.GetMethod("Configuration", new[] { typeof(IAppBuilder) }) != null);
            return startup ?? throw new EntryPointNotFoundException("No Startup class with Configuration(IAppBuilder) is loaded.");
        }

        internal static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}

namespace Microsoft.Owin.Hosting.Services
{
    /// <summary>
    /// The HttpListener server under WebApp (and under the old SignalR self-host).
    /// </summary>
    public sealed class ListenerHost : IDisposable
    {
        private static readonly HashSet<string> _unsentHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Content-Length", "Transfer-Encoding", "Connection", "Keep-Alive"
        };

        private readonly Uri _baseUri;
        private readonly Func<HttpRequestMessage, Task<HttpResponseMessage>> _app;
        private readonly HttpListener _listener = new HttpListener();

        public ListenerHost(string url, Func<HttpRequestMessage, Task<HttpResponseMessage>> app)
        {
            _baseUri = new Uri(url);
            _app = app;
            _listener.Prefixes.Add("http://127.0.0.1:" + _baseUri.Port + "/");
            _listener.Start();
            Task.Run(AcceptAsync);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task AcceptAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                catch (Exception)
                {
                    continue;
                }
                var _ = Task.Run(() => HandleAsync(context));
            }
        }

        private async Task HandleAsync(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                using (var request = ToRequestMessage(context.Request))
                using (var answer = await _app(request).ConfigureAwait(false))
                {
                    response.StatusCode = (int)answer.StatusCode;
                    CopyHeaders(answer.Headers, response);
                    if (answer.Content != null)
                    {
                        CopyHeaders(answer.Content.Headers, response);
                        var length = answer.Content.Headers.ContentLength;
                        if (length.HasValue)
                        {
                            response.ContentLength64 = length.Value;
                        }
                        else
                        {
                            response.SendChunked = true;
                        }
                        await answer.Content.CopyToAsync(response.OutputStream).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception)
            {
                try
                {
                    response.StatusCode = (int)HttpStatusCode.InternalServerError;
                }
                catch (Exception)
                {
                    // the answer had already begun
                }
            }
            finally
            {
                try
                {
                    response.Close();
                }
                catch (Exception)
                {
                    // the client has gone
                }
            }
        }

        /// <summary>
        /// The request as the application sees it: under the url the host was started with.
        /// </summary>
        private HttpRequestMessage ToRequestMessage(HttpListenerRequest source)
        {
            var request = new HttpRequestMessage(new HttpMethod(source.HttpMethod), new Uri(_baseUri, source.RawUrl));
            if (source.HasEntityBody)
            {
                request.Content = new StreamContent(source.InputStream);
            }
            foreach (var name in source.Headers.AllKeys)
            {
                var values = source.Headers.GetValues(name);
                if (!request.Headers.TryAddWithoutValidation(name, values))
                {
                    request.Content?.Headers.TryAddWithoutValidation(name, values);
                }
            }
            return request;
        }

        private static void CopyHeaders(HttpHeaders headers, HttpListenerResponse response)
        {
            foreach (var header in headers.Where(h => !_unsentHeaders.Contains(h.Key)))
            {
                response.Headers[header.Key] = string.Join(", ", header.Value);
            }
        }
    }
}
