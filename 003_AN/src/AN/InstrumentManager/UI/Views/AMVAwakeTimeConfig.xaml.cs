using System.Windows;
using AN.InstrumentManager.UI.InstrumentEngine.Drivers;

namespace AN.InstrumentManager.UI.Views
{
    /// <summary>
    /// Shows and sets how long the AMV stays awake, in minutes, before it switches itself off.
    /// </summary>
    public partial class AMVAwakeTimeConfig
    {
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
            TxtMinutes.Text = (_driver.GetSwitchOffTime() / 60).ToString();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse(TxtMinutes.Text, out var minutes) || minutes < 0)
            {
                return;
            }

            _driver.SetActiveInstrument(_instrumentId);
            DialogResult = _driver.SetSwitchOffTime(minutes * 60);
        }
    }
}
