using System.Windows;
using AN.IM.Shared.Logger;
using GalaSoft.MvvmLight.Ioc;

namespace AN.InstrumentManager.UI.Views
{
    /// <summary>
    /// Asks whether the available update is to be installed; true when the user agrees.
    /// </summary>
    public partial class UpdateDialog
    {
        private readonly ILogger _logger = SimpleIoc.Default.GetInstance<ILogger>();

        public UpdateDialog()
        {
            InitializeComponent();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            _logger.LogInfo("Start");
            DialogResult = true;
            _logger.LogInfo("Finish");
            Close();
        }
    }
}
