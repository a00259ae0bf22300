/*
 * A SignalR hub base that lets clients register, get the available scale drivers, query versions
 * and start an update or restart of the running WPF application. The constructor resolves a logger
 * and the instrument engine service from SimpleIoc and subscribes to its instruments-updated
 * event, which pushes a fresh driver list to all clients. Register and Unregister key each client
 * by its name joined to a connection id. Dispose removes the event handler the constructor added.
 */
using AN.IM.Shared.Logger;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.InstrumentEngine.Api;
using AN.InstrumentManager.UI.ViewModels;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Owin.Hosting.Services;
using Newtonsoft.Json;
using SignalR.Hubs;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Serialization;

namespace AN.InstrumentManager.UI.SignalR
{
	public abstract class BaseHub: Hub, IDisposable
	{
		private readonly ILogger _logger;
		private IInstrumentEngineApiService _instrumentEngineApiService;

		/// <summary>
		/// Only drivers for these instrument types are sent to clients, both at registration and on
		/// every update broadcast.
		/// </summary>
		protected InstrumentType[] _supportedScales = { InstrumentType.RENNEDOR7500Scale, InstrumentType.MettlerBBA, InstrumentType.Sartorius, InstrumentType.RENNEDORVisionScale, InstrumentType.Stub };

		public BaseHub()
		{
			_logger=(ILogger)SimpleIoc.Default.GetService(typeof(ILogger));
			_instrumentEngineApiService = SimpleIoc.Default.GetInstance<IInstrumentEngineApiService>();

			// This handler stays attached until Dispose removes it.
			_instrumentEngineApiService.OnInstrumentsUpdated += OnNewDrivers;
		}

		private void OnNewDrivers()
		{
			// Sends to every connected client, not just the caller.
			Clients.UpdateDrivers(_instrumentEngineApiService.GetDrivers(_supportedScales));
		}

		public virtual Task<ClientRegistrationData> Register(string clientName, string culture)
		{
			_logger.LogInfo("Invoked using clientname: "+clientName+" culture: "+culture+" connectionID: "+Context.ConnectionId);
			// The registration data is both returned as the task result and pushed to the client's
			// own group as RegisterEvent.
			return Task<ClientRegistrationData>.Factory.StartNew(() => {

				var name = GetClientName(clientName, Context.ConnectionId);
				// Each client gets its own group, as in ScaleHub, so the events sent to it by name reach it.
				Groups.Add(Context.ConnectionId, name);

				_logger.LogInfo("ConnectionID: " + Context.ConnectionId);

				Exception exception = null;


				var drivers = _instrumentEngineApiService.GetDrivers(_supportedScales);

				var data=new ClientRegistrationData
				{
					ConnectionId=Context.ConnectionId,
					Drivers=drivers.ToList(),
					Exception=exception,
			
				};
                Clients[name].RegisterEvent(data);

                return data;
			});
		}

		public Task Unregister(string clientName, string connectionId)
		{
			_logger.LogInfo("Invoked using clientname: " + clientName + " connectionID: " + Context.ConnectionId);
			return Task.Factory.StartNew(
				() =>
				{
					try
					{
						// The group name uses the connectionId argument rather than the current
						// connection, so the caller must pass the id it registered under; any
						// failure is logged and the method returns null instead of a task.
						var name = GetClientName(clientName, connectionId);

						return Clients[name].leave(Context.ConnectionId);
					}
					catch(Exception e)
					{
						_logger.LogError(e.Message, e);
						return null;
					}

				}
			);
		}

        public Task<UpdateModel> GetVersion()
        {
           return Task<UpdateModel>.Factory.StartNew(() =>
            {
                // Reads the file version resource of the executing assembly.
                string instrManagerVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
                string updaterVersion = Global.UpdaterVersion;
                string updaterInstallMethod = Global.UpdaterInstallMethod;

                return new UpdateModel
                {
                    UpdaterInstallMethod = updaterInstallMethod,
                    UpdaterVersion = updaterVersion,
                    InstrumentManagerVersion = instrManagerVersion
                };
            });
        }

        public void Update(string version)
        {
            try
            {
                // If starting the updater throws, the caller gets false and the application keeps
                // running; otherwise the caller gets true before shutdown.
                UpdaterHelper.StartUpdater(version);
                Caller.StartedUpdate(true);
                // Shutdown is run through the WPF dispatcher because hub methods are not called on
                // the UI thread.
                Application.Current.Dispatcher.Invoke(() => {
                    Application.Current.Shutdown();
                });
            }
            catch (Exception)
            {
                Caller.StartedUpdate(false);
            }
        }

        public void Restart()
        {
            try
            {
                // Shutdown, updater start and the success callback all run in this one dispatcher
                // call, so an exception from any of them reports false.
                Application.Current.Dispatcher.Invoke(() => {
                    Application.Current.Shutdown();
                    UpdaterHelper.StartUpdater();
                    Caller.StartedRestart(true);
                });
            }
            catch (Exception)
            {
                Caller.StartedRestart(false);
            }
        }

        /// <summary>
        /// Create a Client Assigned Name which is unique for browser clients, 
        /// there might be a more efficient way of doing this but this will ensure 
        /// browser clients have unique names which will differ from browser to 
        /// browser and computer to computer but not for a reconnect 
        /// </summary>
        /// <param name="name">The client-assigned name of the computer</param>
        /// <param name="id">The SignalR connection ID</param>
        /// <returns>The client assigned name concatenated by the SignalR connection ID</returns>
        protected static string GetClientName(string name, string id)
		{
			// For example, name "lab" and id "abc" give "lab.abc".
			return string.Format("{0}.{1}",name, id);
		}

		public void Dispose()
		{
			_instrumentEngineApiService.OnInstrumentsUpdated -= OnNewDrivers;
		}
	}
}
