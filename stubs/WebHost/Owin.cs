// Stand-in for the OWIN abstraction (package Owin, not served here): the application is a pipeline
// of middleware over System.Net.Http messages, run in the order the Use* calls built it.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Owin
{
    public interface IAppBuilder
    {
        /// <summary>
        /// Adds a middleware: it gets the request and the rest of the pipeline, and answers itself
        /// or calls on.
        /// </summary>
        IAppBuilder Use(Func<HttpRequestMessage, Func<Task<HttpResponseMessage>>, Task<HttpResponseMessage>> middleware);
    }

    internal sealed class AppBuilder : IAppBuilder
    {
        private readonly List<Func<HttpRequestMessage, Func<Task<HttpResponseMessage>>, Task<HttpResponseMessage>>> _middleware =
            new List<Func<HttpRequestMessage, Func<Task<HttpResponseMessage>>, Task<HttpResponseMessage>>>();

        public IAppBuilder Use(Func<HttpRequestMessage, Func<Task<HttpResponseMessage>>, Task<HttpResponseMessage>> middleware)
        {
            _middleware.Add(middleware);
            return this;
        }

        /// <summary>
        /// What no middleware answers gets 404.
        /// </summary>
        public Func<HttpRequestMessage, Task<HttpResponseMessage>> Build()
        {
            Func<HttpRequestMessage, Task<HttpResponseMessage>> app = request => Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotFound));
            for (var i = _middleware.Count - 1; i >= 0; i--)
            {
                var middleware = _middleware[i];
                var next = app;
                app = request => middleware(request, () => next(request));
            }
            return app;
        }
    }
}
