/*
 * Creates a Unity container whose only registration maps IPrintService to PrintService, and
 * returns it wrapped as a Web API dependency resolver.
 */
using AN.InstrumentManager.UI.Services.Print;
using System.Web.Http;
using Unity;
using Unity.WebApi;

namespace AN.InstrumentManager.UI
{
    public static class UnityConfig
    {
        public static UnityDependencyResolver RegisterComponents()
        {
            var container = new UnityContainer();
            container.RegisterType<IPrintService, PrintService>();

            return new UnityDependencyResolver(container);
        }
    }
}
