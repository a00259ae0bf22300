/*
 * Dialog for adding or editing a manually entered device, given by a name and an IPv4 address,
 * through IPMAVisionDriver. The short constructor opens it empty for adding. The longer one chains
 * to the short one, stores the connection Guid and prefills both fields for editing. SaveClick
 * checks both fields and shows an error label for each one that fails. If both pass, it awaits
 * AddManualDevice or EditManualDevice, depending on whether a Guid was given, and closes with
 * DialogResult true.
 */
using System;
using System.Windows;
using AN.InstrumentManager.UI.InstrumentEngine.Drivers;
using AN.IM.Shared.Logger;

namespace AN.InstrumentManager.UI.Views
{
    /// <summary>
    /// Interaction logic for RENNEDORVisionSetup.xaml
    /// </summary>
    public partial class RENNEDORVisionSetup : Window
    {
        /// <summary>
        /// Null means add mode; a value means the dialog edits that existing connection.
        /// </summary>
        private readonly Guid? _connectionId;
        private readonly ILogger _logger;
        private readonly IPMAVisionDriver _rennedorVisionDriver;

        public RENNEDORVisionSetup(IPMAVisionDriver rennedorVisionDriver, ILogger logger)
        {
            _rennedorVisionDriver = rennedorVisionDriver;
            _logger = logger;
            InitializeComponent();
        }

        /// <summary>
        /// Chaining runs InitializeComponent before the text boxes are filled, so the named
        /// controls exist by then.
        /// </summary>
        public RENNEDORVisionSetup(IPMAVisionDriver rennedorVisionDriver, Guid connectionId, string name, string ipAddress, ILogger logger) : this(rennedorVisionDriver, logger)
        {
            _connectionId = connectionId;

            RennedorVisionName.Text = name;
            IpAddress.Text = ipAddress;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private async void SaveClick(object sender, RoutedEventArgs e)
        {
            _logger.LogInfo("Start");

            var rennedorName = RennedorVisionName.Text;
            var ipAddress = IpAddress.Text;

            // Every check runs instead of stopping at the first failure, so all relevant error
            // labels appear together.
            bool hasErrors = false;

            if (string.IsNullOrEmpty(rennedorName))
            {
                _logger.LogWarning("No name entered");
                LblRennedorVisionNameError.Visibility = Visibility.Visible;
                hasErrors = true;
            }

            if (string.IsNullOrEmpty(ipAddress))
            {
                _logger.LogWarning("No IP entered");
                LblAdapterSelectionError.Visibility = Visibility.Visible;
                hasErrors = true;
            }

            // An empty address also fails here, because Split returns a single group, so a second
            // warning is logged for it.
            if (!IsValidIp(ipAddress))
            {
                _logger.LogWarning($"Invalid IP {ipAddress}");
                LblAdapterSelectionError.Visibility = Visibility.Visible;
                hasErrors = true;
            }

            if (hasErrors)
                return;


            if (!_connectionId.HasValue)
            {
                // The dialog closes only after the driver call completes; if the call throws,
                // DialogResult is never set.
                await _rennedorVisionDriver.AddManualDevice(rennedorName, ipAddress);
            }
            else
            {
                await _rennedorVisionDriver.EditManualDevice(_connectionId.Value, rennedorName, ipAddress);
            }

            DialogResult = true;
            _logger.LogInfo("Finished");
            Close();
        }

        private bool IsValidIp(string ip)
        {
            var groups = ip.Split('.');

            if (groups.Length != 4)
                return false;

            foreach (var group in groups)
            {
                if (!int.TryParse(group, out var value) || value > 255 || value < 0)
                    return false;
            }   

            return true;
        }
    }
}
