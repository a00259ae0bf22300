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
        private readonly LanguageSetupViewModel _viewModel;

        public LanguageSetup(ILogger logger)
        {
            InitializeComponent();
            _viewModel = new LanguageSetupViewModel(logger);
            DataContext = _viewModel;
        }

        private void LanguageSetup_OnLoaded(object sender, RoutedEventArgs e)
        {
            _viewModel.LoadLanguages();
        }

        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.LoadLanguages();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SaveSelectedLanguage())
            {
                DialogResult = true;
            }
        }
    }
}
