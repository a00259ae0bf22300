/*
 * Hosts the app's self-hosted OWIN web server on its own thread and builds its request pipeline.
 * StartServer starts a thread that opens the web app at the SignalR server URL and turns on
 * driver-change broadcasts. The thread then polls a shared volatile flag until StopServer clears
 * it, and afterwards turns the broadcasts off and disposes the host. Startup sets up the pipeline
 * in a fixed order: the SignalR JSON serializer, CORS, hubs at /signalr2, a rewriting proxy for
 * other /signalr paths, and finally Web API with the routes set in WebApiConfig.
 */
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading;
using System.Web.Http;
using AN.InstrumentManager.UI.App_Start;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.Owin.Signalr2;
using Microsoft.Owin.Cors;
using Owin;
using ReverseProxyMiddleware;

namespace AN.InstrumentManager.UI.Owin
{
    public static class OwinFactory
    {
        #region Constants

        /// <summary>
        /// Polling interval in milliseconds, so a stop request takes effect within about 100 ms.
        /// </summary>
        private const int SLEEPTIME = 100;

        #endregion Constants

        #region Fields

        /// <summary>
        /// Volatile so that the polling loop on the server thread sees a write made by StopServer
        /// on another thread.
        /// </summary>
        private static volatile bool _running;

        #endregion Fields

        #region Public Methods

        /// <summary>
        /// Does nothing while the flag is set. A new Thread is a foreground thread by default, so
        /// the process keeps running until the loop ends.
        /// </summary>
        public static void StartServer()
        {
            if (!_running)
            {
                var serverThread = new Thread(RunServer);
                serverThread.Start();
            }
        }

        /// <summary>
        /// Only signals the loop. Deactivation and disposal of the host happen later, on the server
        /// thread.
        /// </summary>
        public static void StopServer()
        {
            if (_running)
            {
                _running = false;
            }
        }

        #endregion Public Methods

        #region Private Methods

        private static void RunServer()
        {
            _running = true;
            // The using block disposes the host only after the loop exits, so the server listens
            // for exactly as long as the flag stays true.
            using (WebApp.Start(AN.InstrumentManager.Common.Infos.SignalRServerInfo.Url))
            {
                // While active, every instruments-updated event from the engine service pushes a
                // fresh driver list to all connected hub clients.
                DevicesHubHelper.Activate();

                while (_running)
                {
                    Thread.Sleep(SLEEPTIME);
                }

                // Unsubscribes before the host is disposed, so no broadcast is attempted after the
                // server has stopped.
                DevicesHubHelper.Deactivate();  
                
            }
        }

        #endregion Private Methods
    }

    public class Startup
    {
        #region Public Methods

        public void Configuration(IAppBuilder app)
        {
            // Registering this instance replaces SignalR's default serializer, so every hub
            // payload uses the legacy contract resolver.
            var serializer = new JsonSerializer
            {
                ContractResolver = new Helpers.SignalRLegacyContractResolver()
            };
            GlobalHost.DependencyResolver.Register(
            typeof(JsonSerializer), () => serializer);
            // A client that stays unreachable for 6 seconds is treated as disconnected.
            GlobalHost.Configuration.DisconnectTimeout = TimeSpan.FromSeconds(6);
            // Added before SignalR, the proxy and Web API so that every later response carries the
            // CORS headers.
            app.UseCors(CorsOptions.AllowAll);
            // Requests under /signalr2 go to this branch. The proxy rule below therefore handles
            // the other /signalr paths.
            app.MapSignalR("/signalr2", new HubConfiguration());

            app.UseProxy(new List<ProxyRule>
            {
                new ProxyRule()
                {
                    // Prefix match, so any path that begins with /signalr qualifies.
                    Matcher = (uri) => uri.AbsolutePath.StartsWith("/signalr"),
                    Modifier = (req, user) =>
                    {
                        if(req.Method == System.Net.Http.HttpMethod.Options)
                        {
                            // Ignore the preflight requests in proxy
                            return;
                        }

                        // Plain string replacement: a URI that contains the public Url keeps its
                        // path and query but moves onto InternalUrl. A URI without that exact text
                        // is left unchanged.
                        var url = req.RequestUri.ToString().Replace(AN.InstrumentManager.Common.Infos.SignalRServerInfo.Url, AN.InstrumentManager.Common.Infos.SignalRServerInfo.InternalUrl);
                        req.RequestUri = new Uri(url);
                    }
                },
            },
             r => {

             });

            // Web API comes last, so it only sees requests that no earlier middleware has handled.
            var config = new HttpConfiguration();
            UnityConfig.RegisterComponents();
            WebApiConfig.Register(config);
            app.UseWebApi(config);
        }

        #endregion Public Methods
    }

    public class WebApiConfig
    {
        #region Public Methods

        public static void Register(HttpConfiguration config)
        {
            // The Unity resolver lets Web API build controllers that take constructor arguments,
            // such as the print and settings controllers.
            config.DependencyResolver = UnityConfig.RegisterComponents();
            // Attribute routes are registered before the conventional route, which maps
            // api/{controller}/{id} with id optional.
            config.MapHttpAttributeRoutes();
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }

        #endregion Public Methods
    }
}
