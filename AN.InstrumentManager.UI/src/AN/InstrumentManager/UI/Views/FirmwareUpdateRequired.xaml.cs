/*
 * Shows a firmware-update prompt for one instrument, identified by the serial number it was opened
 * with. After loading, the window listens to the driver's ConnectionChanged event, and it removes
 * that handler when it closes. If that instrument reports a disconnect, a tray notification is
 * shown and the window closes. The update button detaches the handler, starts the installation for
 * the serial number held by the view model, and closes.
 */
using System.Diagnostics;
using System.Windows;

using AN.IM.Shared.Logger;
using AN.InstrumentManager.Common;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.Common.EventArgs;

using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.InstrumentEngine.Drivers;
using AN.InstrumentManager.UI.UserControls;
using AN.InstrumentManager.UI.ViewModels;


namespace AN.InstrumentManager.UI.Views
{
    public partial class FirmwareUpdateRequired
    {
        private readonly AutomatchicVisionDriver _amvDriver;
        private readonly ILogger _logger;
        private readonly string _serialNumber;

        public FirmwareUpdateRequired(AutomatchicVisionDriver amvDriver, string serialNumber, ILogger logger)
        {
            _logger = logger;
            InitializeComponent();
            
            _amvDriver = amvDriver;
            // Attached in Loaded and detached here, so the driver stops calling into the window
            // once it has closed.
            Closed += (s, args) => _amvDriver.ConnectionChanged -= ConnectionChanged;

            Vm.InstrumentSerialNumber = serialNumber;
            FirmwareUpdateMsg.Text = TranslationManager.Translate(TranslationKeys.TextUpdateRequired);

            _serialNumber = serialNumber;
        }

        /// <summary>
        /// Relies on InitializeComponent having set DataContext to a FirmwareUpdateViewModel; the
        /// constructor uses it right after that call.
        /// </summary>
        private FirmwareUpdateViewModel Vm => (FirmwareUpdateViewModel)DataContext;


        private void FirmwareUpdateRequired_OnLoaded(object sender, RoutedEventArgs e)
        {
            _amvDriver.ConnectionChanged += ConnectionChanged;
        }

        private void ConnectionChanged(object sender, InstrumentEventArgs instrumentEventArgs)
        {
            _logger.LogInfo("Start");

            // Connect events and events for other instruments are ignored; only a disconnect with
            // a matching serial number ends the prompt.
            if (instrumentEventArgs.Instrument != null &&
                !instrumentEventArgs.Instrument.IsConnected &&
                instrumentEventArgs.Instrument.SerialNumber == _serialNumber)
            {

                MessageHelper.NotifyTrayUI(
                                TranslationManager.Translate(
                                    TranslationKeys.NotificationFirmwareDisconnected), EventLogEntryType.Information);
                _logger.LogWarning("Firmware update failed, instrument disconnected");
                Close();
            }

            _logger.LogInfo("Finish");
        }

        private void UpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            // Detached before installation starts, so a later disconnect of this instrument no
            // longer triggers the failure notification.
            _amvDriver.ConnectionChanged -= ConnectionChanged;
            FirmwareUpdateHelper.StartFirmwareInstallation(Vm.InstrumentSerialNumber);
            Close();
        }
    }
}
