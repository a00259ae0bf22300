/*
 * Shows a window where the user enters a TCP address, checks that it has four dot-separated parts
 * from 0 to 255, and stores it in the user settings. When the window loads, the box is filled from
 * the settings. Confirm sets DialogResult to true only when a valid entry was saved. Cancel, an
 * empty entry and an invalid entry all set it to false. Every path ends by closing the window.
 */
using System.Windows;

using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.ViewModels;

namespace AN.InstrumentManager.UI.Views
{
    public partial class IpAddressSetup
    {
        #region Constructor
        public IpAddressSetup()
        {
            LogHelper.LogInfo("[ipAddressSetup] <constructor>", "start");

            // InitializeComponent builds the controls from the markup, including the IpAddress box
            // that the handlers read, so it must run before they do.
            InitializeComponent();

            LogHelper.LogInfo("[ipAddressSetup] <constructor>", "finish");
        }
        #endregion

        #region Eventhandler

        private void IpAddressSetup_OnLoaded(object sender, RoutedEventArgs e)
        {
            LogHelper.LogInfo("[ipAddressSetup] <OnLoaded>", "start");

            // Shows the stored address each time the border loads, so the box starts with the last
            // saved value.
            IpAddress.Text = Properties.Settings.Default.RENNEDOR_TcpAddress;

            LogHelper.LogInfo("[ipAddressSetup] <OnLoaded>", "finish");
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.LogInfo("[ipAddressSetup] <Cancel>", "start");

            // A false result tells the code that opened the dialog that no address was stored.
            DialogResult = false;

            LogHelper.LogInfo("[ipAddressSetup] <Cancel>", "finish");
            Close();
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.LogInfo("[ipAddressSetup] <Save>", "start");

            var enteredIp = IpAddress.Text;
            // An empty entry never reaches validation or the settings.
            if (string.IsNullOrEmpty(enteredIp))
            {
                DialogResult = false;
                LogHelper.LogWarning("[ipAddressSetup] <Save>", "no ip entered");
            }
            else
            {
                if (IsValidIp(enteredIp))
                {
                    DialogResult = true;
                    // The stored address changes only for an entry that passed validation; Save
                    // persists it to the user settings.
                    Properties.Settings.Default.RENNEDOR_TcpAddress = enteredIp;
                    Properties.Settings.Default.Save();
                    LogHelper.LogInfo("[ipAddressSetup] <Save>", "ip address saved");
                }
                else
                {
                    DialogResult = false;
                    LogHelper.LogWarning("[ipAddressSetup] <Save>", string.Format("Entered ip-address {0} is not valid", enteredIp));
                }
            }

            LogHelper.LogInfo("[ipAddressSetup] <Save>", "finish");
            // The window closes even after a rejected entry, so the user cannot correct it in
            // place; the caller only sees false.
            Close();
        }
        #endregion

        #region Methods
        private bool IsValidIp(string ip)
        {
            var splitValues = ip.Split('.');
            if (splitValues.Length != 4)
            {
                return false;
            }

            foreach (var splitVal in splitValues)
            {
                int resultVal;
                // An empty part, as in "10..0.1", fails here; int.TryParse also allows surrounding
                // whitespace and a leading sign.
                if (!int.TryParse(splitVal, out resultVal))
                {
                    return false;
                }

                // This catches negative values such as "-1", which int.TryParse accepts because it
                // allows a sign.
                if (resultVal > 255 || resultVal < 0)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}
