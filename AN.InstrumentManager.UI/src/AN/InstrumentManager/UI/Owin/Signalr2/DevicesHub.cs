/*
 * Sends SignalR clients the list of drivers for a fixed set of instrument types. A client receives
 * the list when it connects or reconnects, and when it calls refresh_device. DevicesHubHelper
 * subscribes to the engine service's instruments-updated event between Activate and Deactivate,
 * and each event broadcasts a fresh list to every client. The engine service is looked up in
 * SimpleIoc each time it is used.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;

namespace AN.InstrumentManager.UI.Owin.Signalr2
{
    using AN.InstrumentManager.Common.Enums;

    public class DevicesHub : Hub
    {
        #region Constructors

        public DevicesHub()
        {
        }

        #endregion Constructors

        #region Fields

        /// <summary>
        /// One shared filter, so per-caller replies and broadcasts always carry drivers for the
        /// same instrument types.
        /// </summary>
        private static readonly InstrumentType[] _supportedInstrumentTypes = new[] { InstrumentType.MettlerBBA, InstrumentType.RENNEDOR7500Scale, InstrumentType.Fractal, InstrumentType.AutomatchicX };

        #endregion Fields

        #region Public Methods

        /// <summary>
        /// Sends the list before completing the base connect handling, so a client gets drivers as
        /// soon as it joins.
        /// </summary>
        public override Task OnConnected()
        {
            DoRefreshDevice();
            return base.OnConnected();
        }

        public override Task OnReconnected()
        {
            DoRefreshDevice();
            return base.OnReconnected();
        }


        /// <summary>
        /// Clients invoke this under the name refresh_device, not under the C# method name.
        /// </summary>
        [HubMethodName("refresh_device")]
        public void RefreshDevice()
        {
            DoRefreshDevice();
        }

        #endregion Public Methods

        #region Private Methods

        private void DoRefreshDevice()
        {
            // UpdateDrivers is a dynamic client callback and is sent only to the connection that
            // triggered this call.
            base.Clients.Caller.UpdateDrivers(DevicesHubHelper.GetDrivers(_supportedInstrumentTypes));
        }

        #endregion Private Methods

        #region Internal Methods

        /// <summary>
        /// Static because it runs from an engine event with no hub instance. It reaches clients
        /// through the hub context held by GlobalHost.
        /// </summary>
        internal static void RefreshDevicesForAllClients()
        {
            GlobalHost.ConnectionManager.GetHubContext<DevicesHub>().Clients.All.UpdateDrivers(DevicesHubHelper.GetDrivers(_supportedInstrumentTypes));
        }

        #endregion Internal Methods
    }

    public static class DevicesHubHelper
    {
        #region Properties

        /// <summary>
        /// Resolved again on every access, so Activate and Deactivate each act on whatever instance
        /// the container returns at that moment.
        /// </summary>
        private static InstrumentEngine.Api.IInstrumentEngineApiService _instrumentEngineApiService => GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<InstrumentEngine.Api.IInstrumentEngineApiService>();

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Each call adds one more subscription, so calls must be paired with Deactivate to avoid
        /// duplicate broadcasts.
        /// </summary>
        public static void Activate()
        {
            _instrumentEngineApiService.OnInstrumentsUpdated += InstrumentEngineApiServiceOnInstrumentsUpdated;
        }

        public static void Deactivate()
        {
            _instrumentEngineApiService.OnInstrumentsUpdated -= InstrumentEngineApiServiceOnInstrumentsUpdated;
        }

        /// <summary>
        /// Returns an empty array, never null, when the service is not resolved or returns null.
        /// </summary>
        public static IEnumerable<Common.DataEntities.Driver> GetDrivers(IEnumerable<InstrumentType> supportedInstrumentTypes) => _instrumentEngineApiService?.GetDrivers(supportedInstrumentTypes) ?? System.Array.Empty<Common.DataEntities.Driver>();
        #endregion Public Methods

        #region Private Methods

        private static void InstrumentEngineApiServiceOnInstrumentsUpdated()
        {
            DevicesHub.RefreshDevicesForAllClients();
        }

        #endregion Private Methods
    }
}
