/*
 * Dialog code-behind for renaming an instrument. The constructor stores the driver, instrument id,
 * current name and logger, and the Loaded handler puts the current name in the text box. Confirm
 * sends the new name to the driver and sets DialogResult from the driver's answer. Cancel and an
 * empty name both end with DialogResult false.
 */
namespace AN.InstrumentManager.UI.Views
{
    public partial class RenameSetup
    {
        private readonly string _name;

        private readonly AN.IM.Shared.Logger.ILogger _logger;

        private readonly AN.InstrumentManager.Common.Contracts.IInstrumentDriver _driver;

        private readonly string _instrumentId;

        public RenameSetup(AN.InstrumentManager.Common.Contracts.IInstrumentDriver driver, string instrumentId, string name, AN.IM.Shared.Logger.ILogger logger)
        {
            _driver = driver;
            _instrumentId = instrumentId;
            _name = name;
            _logger = logger;
            InitializeComponent();
        }

        private void RenameSetup_OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Pre-fills the box so the user edits the existing name.
            InstrumentName.Text = _name;
        }

        private void BtnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private async void BtnConfirm_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var newName = InstrumentName.Text;
            // Null or empty text counts as a cancelled rename: the driver is not called and the
            // result is false.
            if (string.IsNullOrEmpty(newName))
            {
                DialogResult = false;
                _logger.LogWarning("No name entered");
            }
            else
            {
                var renamed = await _driver.RenameInstrument(_instrumentId, newName);
                DialogResult = renamed;
                _logger.LogInfo("Instrument name saved");
            }

            // Runs after either branch; on the rename path it runs only once the awaited driver
            // call has completed.
            Close();
        }
    }
}
