/*
 * Lets the user pick a network adapter and turn TCP on or off, and stores both choices in the AMV_
 * application settings. When the window loads, it fills the adapter combo box from
 * NetworkAdapterHelper, picks one adapter for preselection and locks the combo if the USB-only
 * setting is on. Ticking or clearing the TCP checkbox turns the combo on or off. Confirm writes
 * the selected adapter Id and the inverted checkbox state to Settings, saves them and closes with
 * DialogResult true.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Properties;
using AN.IM.Shared.Logger;
using ColorResearch.Drivers.AutomatchicVision;

namespace AN.InstrumentManager.UI.Views
{
    /// <summary>
    /// Interaction logic for NetworkAdapterSetup.xaml
    /// </summary>
    public partial class NetworkAdapterSetup : Window
    {
        private readonly ILogger _logger;

        public NetworkAdapterSetup(ILogger logger)
        {
            _logger = logger;
            InitializeComponent();
        }

        private void NetworkAdapterSetup_OnLoaded(object sender, RoutedEventArgs e)
        {
            _logger.LogInfo("Start");
            // ToList enumerates the helper's sequence once, so the Any check and the foreach below
            // work on the same snapshot.
            var adapters = NetworkAdapterHelper.GetNetworkAdapters().ToList();

            if (!adapters.Any())
            {
                _logger.LogWarning("No network adapters found");
                MessageBox.Show(
                    this,
                    TranslationManager.Translate(TranslationKeys.MessageboxNoAdaptersFound), 
                    TranslationManager.Translate(TranslationKeys.Error), 
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);

                Close();
            }

            // Preselection priority: an adapter whose Id matches the saved default wins, then the
            // first Wi-Fi adapter, then index 0. For example, with [Ethernet, Wi-Fi A, Wi-Fi B]
            // and no saved match, Wi-Fi A is selected.
            NetworkAdapterInfo selectedAdapter = null;
            NetworkAdapterInfo firstAdapterWiFi = null;
            foreach (var networkAdapter in adapters)
            {
                if (firstAdapterWiFi == null && networkAdapter.AdapterType == NetworkInterfaceType.Wireless80211)
                    firstAdapterWiFi = networkAdapter;

                // The static Equals compares the values and accepts null on either side, so a null
                // Id does not throw.
                if (selectedAdapter == null && Equals(networkAdapter.Id, Settings.Default.AMV_DefaultNetworkAdaptorId))
                    selectedAdapter = networkAdapter;

                // Every adapter is listed, whatever its type, in the order the helper returned it;
                // only the selection depends on the checks above.
                CmbAdapters.Items.Add(networkAdapter);
            }
            
            if (selectedAdapter != null)
            {
                CmbAdapters.SelectedItem = selectedAdapter;
            }
            
            if (selectedAdapter == null)
            {
                if (firstAdapterWiFi != null)
                {
                    CmbAdapters.SelectedItem = firstAdapterWiFi;
                }
                else
                {
                    CmbAdapters.SelectedIndex = 0;
                }
            }
            
            // USB-only mode locks the combo but keeps its selection, so Confirm can still save an
            // adapter Id.
            if (Settings.Default.AMV_OnlyUSBConnection)
            {
                _logger.LogInfo("Only using USB connections per settings.");
                CmbAdapters.IsEnabled = false;
                CmbAdapters.IsReadOnly = true;
            }

            _logger.LogInfo("Finish");
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {   
            _logger.LogInfo("Start");
            // Returns false when nothing is selected or the item is not a NetworkAdapterInfo, and
            // closes without touching Settings.
            if (!(CmbAdapters.SelectedItem is NetworkAdapterInfo selectedAdapter))
            {
                _logger.LogWarning("No adapter selected");
                DialogResult = false;
                Close();
                return;
            }

            try
            {

                if (CmbAdapters.SelectedItem is NetworkAdapterInfo adapterInfo)
                    Settings.Default.AMV_DefaultNetworkAdaptorId = adapterInfo.Id;

                // IsChecked is a nullable bool. An indeterminate (null) checkbox leaves
                // AMV_OnlyUSBConnection unchanged, and a ticked box stores false.
                if (CbxEnableTcp.IsChecked != null)
                    Settings.Default.AMV_OnlyUSBConnection = !(bool)CbxEnableTcp.IsChecked;

                Settings.Default.Save();
                _logger.LogInfo("Network adapter setting saved");
            }
            catch (Exception exception)
            {
                _logger.LogError(exception.Message, exception);
                // The exception is rethrown after logging, so DialogResult is not set and the
                // window stays open.
                throw;
            }

            DialogResult = true;
            _logger.LogInfo("Finish");
            Close();
        }

        private void TcpChecked(object sender, RoutedEventArgs e)
        {
            // Only an explicit true enables the combo; false and null both lock it.
            if (CbxEnableTcp.IsChecked != null && (bool)CbxEnableTcp.IsChecked)
            {
                CmbAdapters.IsEnabled = true;
                CmbAdapters.IsReadOnly = false;
                return;
            }
            
            CmbAdapters.IsEnabled = false;
            CmbAdapters.IsReadOnly = true;
        }
    }
}
