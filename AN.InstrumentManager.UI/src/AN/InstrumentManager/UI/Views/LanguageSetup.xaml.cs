using System.Windows;
using AN.IM.Shared.Logger;
using AN.InstrumentManager.UI.ViewModels;

namespace AN.InstrumentManager.UI.Views
{
    /// <summary>
    /// Lets the user pick the language of the texts; true when a language was saved.
    /// </summary>
    public partial class LanguageSetup
    {
        private readonly ILogger _logger;

        public LanguageSetup(ILogger logger)
        {
            _logger = logger;
            InitializeComponent();
        }

        /// <summary>
        /// The view model comes from the ViewModelLocator the XAML binds, so it is available right
        /// after InitializeComponent.
        /// </summary>
        private LanguageSetupViewModel Vm => (LanguageSetupViewModel)DataContext;

        private void LanguageSetup_OnLoaded(object sender, RoutedEventArgs e)
        {
            Vm.LoadLanguages();
        }

        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            Vm.LoadLanguages();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            _logger.LogInfo("Start");

            if (Vm.SaveSelectedLanguage())
            {
                DialogResult = true;
                _logger.LogInfo("Language saved");
            }
            else
            {
                DialogResult = false;
                _logger.LogWarning("No language selected");
            }

            _logger.LogInfo("Finish");
            Close();
        }
    }
}
