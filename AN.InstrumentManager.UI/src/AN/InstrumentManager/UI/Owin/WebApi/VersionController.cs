/*
 * Returns version information: the file version of the executing assembly, plus the updater's
 * version and install method read from Global.
 */
using AN.InstrumentManager.UI.ViewModels;
using System.Diagnostics;
using System.Reflection;
using System.Web.Http;

namespace AN.InstrumentManager.UI.Owin.WebApi
{
    [RoutePrefix("api/version")]
    public class VersionController : ApiController
    {
        /// <summary>
        /// An empty route template maps the action to api/version itself. The Get name prefix makes
        /// it answer GET.
        /// </summary>
        [Route]
        public UpdateModel GetVersion()
        {
            string version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            string updaterVersion = Global.UpdaterVersion;
            string updaterInstallMethod = Global.UpdaterInstallMethod;

            return new UpdateModel
            {
                UpdaterInstallMethod = updaterInstallMethod,
                UpdaterVersion = updaterVersion,
                InstrumentManagerVersion = version
            };
        }
    }
}
