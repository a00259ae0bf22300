/*
 * Code-behind for a dialog that shows the instrument's switch-off time in minutes and saves an
 * edited value back. The driver is given the stored instrument id before each read and each write.
 * The value is read in seconds and shown divided by 60, and the entered minutes are multiplied by
 * 60 before they are sent. DialogResult is false on cancel or bad input; otherwise it is whatever
 * the driver's set call returns.
 */
using System.Windows;
using AN.IM.Shared.Logger;
using AN.InstrumentManager.UI.InstrumentEngine.Drivers;
using GalaSoft.MvvmLight.Ioc;

namespace AN.InstrumentManager.UI.Views
{
    /// <summary>
    /// Shows and sets how long the AMV stays awake, in minutes, before it switches itself off.
    /// </summary>
    public partial class AMVAwakeTimeConfig
    {
        private readonly ILogger _logger = SimpleIoc.Default.GetInstance<ILogger>();
        private readonly AutomatchicVisionDriver _driver;
        private readonly string _instrumentId;

        public AMVAwakeTimeConfig(AutomatchicVisionDriver driver, string instrumentId)
        {
            _driver = driver;
            _instrumentId = instrumentId;
            InitializeComponent();
        }

        private void AMVAwakeTimeConfig_OnLoaded(object sender, RoutedEventArgs e)
        {
            _driver.SetActiveInstrument(_instrumentId);
            // The driver value is treated as seconds, so a reading of 120 shows as "2".
            TxtMinutes.Text = (_driver.GetSwitchOffTime() / 60).ToString();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            _logger.LogInfo("Start");

            // Text that is not a whole number, or is negative, is rejected and nothing is sent.
            // Zero passes this check.
            if (!int.TryParse(TxtMinutes.Text, out var minutes) || minutes < 0)
            {
                DialogResult = false;
                _logger.LogWarning("No valid awake time entered");
            }
            else
            {
                _driver.SetActiveInstrument(_instrumentId);
                // Five minutes go to the driver as 300. The dialog's result is the driver's
                // success flag, so a refused write closes the dialog as not confirmed.
                DialogResult = _driver.SetSwitchOffTime(minutes * 60);
                _logger.LogInfo("Awake time saved");
            }

            _logger.LogInfo("Finish");
            // Both branches reach this line, so the dialog closes even after invalid input.
            Close();
        }
    }
}
