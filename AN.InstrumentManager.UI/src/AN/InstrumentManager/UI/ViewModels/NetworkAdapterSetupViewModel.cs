/*
 * Supplies translated labels for the network adapter dialog and an EnableTcpConnections flag
 * initialised from the application settings.
 */
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Properties;


namespace AN.InstrumentManager.UI.ViewModels
{
    public class NetworkAdapterSetupViewModel : CommonViewModel
    {
        #region Public properties
        #region General

        public NetworkAdapterSetupViewModel()
        {
            // The flag is the inverse of the saved USB-only setting, e.g. AMV_OnlyUSBConnection
            // true gives false; later changes to the property are not written back here and raise
            // no change notification.
            EnableTcpConnections = !Settings.Default.AMV_OnlyUSBConnection;
        }

        public bool EnableTcpConnections { get; set; }

        public string WindowTitle => TranslationManager.Translate(TranslationKeys.NetworkSetupWindowTitle);
        public string TextEnableTcpConnections => TranslationManager.Translate(TranslationKeys.TextEnableTcpConnections);
        public string NetworkExplanation => TranslationManager.Translate(TranslationKeys.TextNetworkExplanation);
        public string SelectAdapter => TranslationManager.Translate(TranslationKeys.TextSelectAdapter);
        #endregion
        #endregion
    }
}
