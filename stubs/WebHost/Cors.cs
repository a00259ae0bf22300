// Stand-in for Microsoft.Owin.Cors (not served here): CORS headers and preflight answers.
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Owin.Cors;

namespace Microsoft.Owin.Cors
{
    public class CorsOptions
    {
        /// <summary>
        /// Any origin, method and header, with credentials.
        /// </summary>
        public static CorsOptions AllowAll { get; } = new CorsOptions();
    }
}

namespace Owin
{
    public static class CorsExtensions
    {
        public static IAppBuilder UseCors(this IAppBuilder app, CorsOptions options)
        {
            // The options argument is ignored, so every request that has an Origin header gets the
            // allow-all answer, whereas Microsoft.Owin.Cors takes the policy from the options.
            return app.Use(async (request, next) =>
            {
                if (!request.Headers.TryGetValues("Origin", out var origins))
                {
                    return await next().ConfigureAwait(false);
                }
                var origin = origins.First();
                HttpResponseMessage response;
                if (request.Method == HttpMethod.Options && request.Headers.TryGetValues("Access-Control-Request-Method", out var methods))
                {
                    // preflight: answered here, never passed on
                    response = new HttpResponseMessage(HttpStatusCode.OK);
                    response.Headers.TryAddWithoutValidation("Access-Control-Allow-Methods", methods);
                    if (request.Headers.TryGetValues("Access-Control-Request-Headers", out var headers))
                    {
                        response.Headers.TryAddWithoutValidation("Access-Control-Allow-Headers", headers);
                    }
                }
                else
                {
                    response = await next().ConfigureAwait(false);
                }
                response.Headers.Remove("Access-Control-Allow-Origin");
                response.Headers.TryAddWithoutValidation("Access-Control-Allow-Origin", origin);
                response.Headers.TryAddWithoutValidation("Access-Control-Allow-Credentials", "true");
                return response;
            });
        }
    }
}
