using System.Windows;

namespace AN.InstrumentManager.UI.Views
{
    /// <summary>
    /// Asks whether the available update is to be installed; true when the user agrees.
    /// </summary>
    public partial class UpdateDialog
    {
        public UpdateDialog()
        {
            InitializeComponent();
        }

        private void BtnInstall_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
