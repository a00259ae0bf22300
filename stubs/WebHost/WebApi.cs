// Stand-in for Web API's OWIN host (package Microsoft.AspNet.WebApi.Owin, not served here): the
// request is handed to Web API's own System.Web.Http.HttpServer.
using System.Net.Http;
using System.Threading;
using System.Web.Http;

namespace Owin
{
    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder builder, HttpConfiguration configuration)
        {
            var invoker = new HttpMessageInvoker(new HttpServer(configuration));
            return builder.Use((request, next) => invoker.SendAsync(request, CancellationToken.None));
        }
    }
}
