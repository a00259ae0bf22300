/*
 * SignalR hub that registers a scale client. On a background task it sets the thread's UI culture
 * from the client's culture code, adds the connection to a group named from the client name and
 * connection ID, and loads the drivers for _supportedScales. A driver load failure is logged and
 * returned inside the result as a ClientRegistrationException, so the task does not fault for it.
 * The result is both pushed to the group through RegisterEvent and returned to the caller.
 */
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Exceptions;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Helpers;
using AN.MM.Mix.Process;
using Microsoft.AspNet.SignalR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AN.InstrumentManager.UI.SignalR
{
    public class ScaleHub : BaseHub
    {
        /// <summary>
        /// Register a client and return drivers.
        /// </summary>
        /// <param name="clientName"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public override Task<ClientRegistrationData> Register(string clientName, string culture)
        {
            LogHelper.LogInfo("[signalR scalehub] <Register>", "start");

            LogHelper.LogInfo("[signalR scalehub] <Register>", "invoked using clientname {0} and culture {1}, connection ID {2}", clientName, culture, Context.ConnectionId);

            return Task.Factory.StartNew<ClientRegistrationData>(() =>
            {
                // The group name is built from the client name together with the connection ID,
                // and the later RegisterEvent broadcast goes to this group.
                string groupName = GetClientName(clientName, Context.ConnectionId);
                LogHelper.LogInfo("[signalR scalehub] <Register>", "connectionID: {0}", Context.ConnectionId);

                // This stays null when the drivers load. Otherwise it carries a translated error
                // to the client in place of a faulted task.
                Exception exception = null;

                // Assign the culture code to the server thread
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culture);

                // Add client to group
                Groups.Add(Context.ConnectionId, groupName);

                //Get the drivers
                var drivers = new List<Driver>();
                try
                {
                    // If this throws, drivers keeps its empty list, so the client gets no drivers
                    // together with the exception.
                    drivers = InstrumentDriverHelper.GetDrivers(_supportedScales).ToList();
                }
                catch (Exception e)
                {
                    LogHelper.LogError("[signalR scalehub]", e, "an error occured when registering the client");

                    exception = new ClientRegistrationException(TranslationHelper.InstrumentManagerError);
                }

                // The result is built whether loading succeeded or not, so the group event and the
                // return value always carry the connection ID.
                var clientRegistrationData = new ClientRegistrationData
                {
                    ConnectionId = Context.ConnectionId,
                    Drivers = drivers,
                    Exception = exception
                };

                // Notify client about succesfull registration
                Clients.Group(groupName).RegisterEvent(clientRegistrationData);

                LogHelper.LogInfo("[signalR scalehub] <Register>", "close");

                return clientRegistrationData;
            });
        }
    }
}
