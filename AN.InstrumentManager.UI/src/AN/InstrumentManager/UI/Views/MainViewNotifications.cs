/*
 * Runs a sync requested by an AutomatchicVisionDriver: the icon turns blue,
 * WorklistHelper.Synchronize runs with the shared token, its message appears as an info or error
 * balloon, then the icon is reset.
 */
using AN.IM.Shared.Logger;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.Common.EventArgs;
using AN.InstrumentManager.UI.Helpers;

namespace AN.InstrumentManager.UI.Views
{
    public partial class MainView
    {
        private void OnSynchronize(object sender, InstrumentEventArgs e)
        {
            SetBlueNotifyIcon(_logger);

            var result = WorklistHelper.Synchronize(e.Instrument, e.InstrumentDriver, _logger, _tokenSource);
            var (success, msg) = (result.Item1, result.Item2);
            if (success)
            {
                ShowInfo(msg);
            }
            else
            {
                ShowError(msg);
            }

            ResetNotifyIcon(_logger);
        }
    }
}
