/*
 * Window telling the user that a newer .NET Framework is needed. Closing it in any way opens the
 * offline installer download page and shuts the application down.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using AN.InstrumentManager.Common.Translations;

namespace AN.InstrumentManager.UI
{
    public partial class DotnetVersionNotification : Window
    {
        public DotnetVersionNotification()
        {
            this.InitializeComponent();
            this.Title = TranslationManager.Translate(TranslationKeys.DownloadNewDotnetTitle);
            this.Message.Text = TranslationManager.Translate(TranslationKeys.DownloadNewDotnetContent);
            this.OkButton.Click += Button_Click;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// This runs for the OK button and for the window's own close control alike, so every way
        /// out leads to the download page and shutdown.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            OkButton.Click -= Button_Click;
            Process.Start("https://dotnet.microsoft.com/en-us/download/dotnet-framework/thank-you/net472-offline-installer");
            Application.Current.Shutdown();
            base.OnClosing(e);
        }
    }
}
