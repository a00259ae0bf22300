// Stand-in for the translations web API (the WebApiUrl setting) that TranslationManager calls.
// It listens on 127.0.0.1 and answers the two routes from the data it is given:
//   GET Translations/Languages                           -> the languages, as a JSON array
//   GET uitranslations/GetUITranslationFileForLanguage?lang=xx -> the sections of that language
//                                                          (e.g. "IM"), 404 for a language it lacks
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace TranslationsApi
{
    public class TranslationsApiServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _languages;
        private readonly IDictionary<string, Dictionary<string, Dictionary<string, string>>> _files;

        /// <param name="languages">Language code -> name.</param>
        /// <param name="files">Language code -> section name -> key -> text.</param>
        public TranslationsApiServer(IDictionary<string, string> languages,
            IDictionary<string, Dictionary<string, Dictionary<string, string>>> files)
        {
            _languages = languages.Select(l => new { Code = l.Key, Name = l.Value }).ToList();
            _files = files;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Base address, ending in "/", to pass as WebApiUrl.</summary>
        public string Url { get; }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }

                var route = context.Request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
                object body = null;
                if (route == "translations/languages")
                {
                    body = _languages;
                }
                else if (route == "uitranslations/getuitranslationfileforlanguage"
                         && _files.TryGetValue(context.Request.QueryString["lang"] ?? string.Empty, out var file))
                {
                    body = file;
                }

                context.Response.StatusCode = body == null ? 404 : 200;
                if (body != null)
                {
                    var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
