using System.Windows;
using System.Windows.Media.Animation;
using AN.IM.Shared.Logger;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.Properties;
using AN.InstrumentManager.UI.ViewModels;
using AN.InstrumentManager.UI.Views;
using GalaSoft.MvvmLight.Ioc;

namespace AN.InstrumentManager.UI
{
    /// <summary>
    /// Start of the tray program: loads the translations, checks the .NET version, builds the services
    /// once, upgrades the user settings and shows MainView, which starts the servers and the instrument engine.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Every window created at start looks its labels up.
            TranslationManager.Instance.InitializeTranslation(Settings.Default.WebApiUrl, Settings.Default.CurrentLocale);

            // The notification ends the application when it is closed.
            if (!DotNetVersionHelper.DotNet472OrHigher())
            {
                new DotnetVersionNotification().Show();
                return;
            }

            Dependencies.InitializeDependencies();
            UpgradeSettingsHelper.UpgradeUserSettings(SimpleIoc.Default.GetInstance<ILogger>());

            var locator = (ViewModelLocator)Resources["Locator"];
            var mainView = new MainView { DataContext = locator.Main };

            // The fade storyboards are started without a target, so they are pointed at the grid
            // they fade.
            Storyboard.SetTarget((Storyboard)Resources["GridFadeInStoryBoard"], mainView.MainGrid);
            Storyboard.SetTarget((Storyboard)Resources["GridFadeOutStoryBoard"], mainView.MainGrid);

            MainWindow = mainView;
            mainView.Show();
        }
    }
}
