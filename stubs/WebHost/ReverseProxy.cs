// Stand-in for ReverseProxyMiddleware (not served here): a request that a rule matches is rewritten
// by the rule's Modifier, forwarded, and the answer streamed back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading;
using Owin;

namespace ReverseProxyMiddleware
{
    public class ProxyRule
    {
        public Func<Uri, bool> Matcher { get; set; }

        /// <summary>
        /// Rewrites the request before it is forwarded; the user is null (the host signs no one in).
        /// </summary>
        public Action<HttpRequestMessage, ClaimsPrincipal> Modifier { get; set; }
    }

    public static class ProxyExtensions
    {
        private static readonly HttpClient _client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        /// <param name="responseModifier">Sees each forwarded answer before it goes back.</param>
        public static IAppBuilder UseProxy(this IAppBuilder app, List<ProxyRule> rules, Action<HttpResponseMessage> responseModifier = null)
        {
            return app.Use(async (request, next) =>
            {
                var rule = rules.FirstOrDefault(r => r.Matcher(request.RequestUri));
                if (rule == null)
                {
                    return await next().ConfigureAwait(false);
                }
                rule.Modifier?.Invoke(request, null);
                request.Headers.Host = null;
                var response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
                responseModifier?.Invoke(response);
                return response;
            });
        }
    }
}
