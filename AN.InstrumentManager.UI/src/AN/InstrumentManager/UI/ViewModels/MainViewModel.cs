using AN.InstrumentManager.Common.Translations;
using System.Reflection;
using System.Windows;

namespace AN.InstrumentManager.UI.ViewModels
{
    public class MainViewModel : CommonViewModel
    {
        public Visibility WorklistStorageVisibility => Visibility.Visible;

        public string Instruments => TranslationManager.Translate(TranslationKeys.Instruments);

        public string Disable => TranslationHelper.Disable;

        public Visibility NetworkAdapterSetupVisibility => Visibility.Visible;
        public Visibility ComPortSetupVisibility => Visibility.Visible;
        public Visibility IpAddressSetupVisibility => Visibility.Visible;
        public Visibility MnuCheckUpdatesVisibility => Visibility.Visible;

        public Visibility PrintSetupVisibilty
        {
            get
            {
#if OFFLINE
                return Visibility.Collapsed;
#else
                return Visibility.Visible;
#endif
            }
        }

        public string IMVersion =>  Assembly.GetExecutingAssembly().GetName().Version.ToString();
        public string WindowTitle => TranslationManager.Translate(TranslationKeys.MainWindowTitle);
        public string WorklistStorage => TranslationManager.Translate(TranslationKeys.WorklistStorage);
        public string LoadingInstruments => TranslationManager.Translate(TranslationKeys.LoadingInstruments);
        public string LookingForUpdates => TranslationManager.Translate(TranslationKeys.LookingForUpdates);

        public string MenuItemFile => TranslationManager.Translate(TranslationKeys.MenuFile);
        public string MenuFileExit => TranslationManager.Translate(TranslationKeys.MenuFileExit);
        public string MenuFileRestart => TranslationManager.Translate(TranslationKeys.MenuFileRestart);

        public string MenuOptions => TranslationManager.Translate(TranslationKeys.MenuOptions);
        public string MenuOptionsAdvanced => TranslationManager.Translate(TranslationKeys.MenuOptionsAdvanced);
        public string MenuOptionsCheckUpdates => TranslationManager.Translate(TranslationKeys.MenuOptionsCheckUpdates);
        public string MenuOptionsComPort => TranslationManager.Translate(TranslationKeys.MenuOptionsComPort);
        public string MenuOptionsInfoNotification => TranslationManager.Translate(TranslationKeys.MenuOptionsInfoNotification);
        public string MenuOptionsIPAddress => TranslationManager.Translate(TranslationKeys.MenuOptionsRENNEDORSetup);
        public string MenuOptionsLanguage => TranslationManager.Translate(TranslationKeys.MenuOptionsLanguage);
        public string MenuOptionsLastMessages => TranslationManager.Translate(TranslationKeys.MenuOptionsLastMessages);
        public string MenuOptionsLogEnable => TranslationManager.Translate(TranslationKeys.MenuOptionsLogEnable);
        public string MenuOptionsTelemetryEnable => TranslationManager.Translate(TranslationKeys.MenuOptionsTelemetryEnable);
        public string MenuOptionsNetwork => TranslationManager.Translate(TranslationKeys.MenuOptionsNetwork);
        public string MenuOptionsPrintSetup => TranslationManager.Translate(TranslationKeys.MenuOptionsPrintSetup);
        public string MenuOptionsViewLog => TranslationManager.Translate(TranslationKeys.MenuOptionsViewLog);
        public string MenuOptionsWifiSetup => TranslationManager.Translate(TranslationKeys.MenuOptionsWifiSetup);

 
    }
}
