/*
 * Starts and stops the window's background services. Initialize registers messenger handlers,
 * starts the legacy SignalR and OWIN servers and the engine UI service, then loads translations
 * and refreshes labels and the tray icon. Deinitialize stops the same servers and service, then
 * unregisters the handlers.
 */
using System.Threading.Tasks;
using AN.IM.Shared.Logger;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.Owin;
using AN.InstrumentManager.UI.Properties;


namespace AN.InstrumentManager.UI.Views
{
    public partial class MainView
    {
        private async Task Initialize()
        {
            RegisterMessages();

            try
            {
                _logger.LogInfo("Starting SignlR server");
                SignalRLegacyHelper.StartServer(_logger);
                OwinFactory.StartServer();

                _instrumentEngineUiService.Initialize();

                _logger.LogInfo("Started SignlR server");
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex.Message, ex);
                // Rethrowing stops OnLoaded before it subscribes to the service or builds any UI.
                throw;
            }

            try
            {
                _logger.LogInfo("Start loading translations");

                // Translations load off the UI thread, and ReloadLabels runs once they are
                // available.
                await TaskHelper.Run(() =>
                   TranslationManager.Instance.InitializeTranslation(Settings.Default.WebApiUrl, Settings.Default.CurrentLocale, true)
               );

                await ReloadLabels();

                _logger.LogInfo("Finished loading translations");
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex.Message, ex);
                throw;
            }

            ResetNotifyIcon(_logger);
        }

        private async Task Deinitialize()
        {
            try
            {
                _logger.LogInfo("Stopping SignlR server");

                SignalRLegacyHelper.StopServer(_logger);
                OwinFactory.StopServer();

                _instrumentEngineUiService.Deinitialize();

                _logger.LogInfo("Stopped SignlR server");
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex.Message, ex);
                throw;
            }

            // Reached only if stopping succeeds. Otherwise the exception goes to OnClosed, which
            // logs it.
            UnregisterMessages();
        }
    }
}
