/*
 * Lets the user pick a serial port and a scale brand, then hands the choice to the serial mix
 * driver. The constructor fills the brand list and preselects the brand saved in settings. On
 * load, the port list gets an "unconnected" entry first, followed by Plug and Play devices whose
 * caption contains "(COM" that WMI reports. Each device is paired with a serial port name, and the
 * saved port or the unconnected entry is preselected. Confirm passes the selection to
 * SetComPortConfig and closes with a dialog result.
 */
using System;
using System.Linq;
using System.Management;
using System.Windows;
using AN.IM.Shared.Logger;
using AN.InstrumentManager.Common;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.InstrumentEngine.Drivers;
using AN.InstrumentManager.UI.Properties;
using AN.InstrumentManager.UI.ViewModels;

namespace AN.InstrumentManager.UI.Views
{
    /// <summary>
    /// Interaction logic for ComPortSetup.xaml
    /// </summary>
    public partial class ComPortSetup
    {
        private readonly ILogger _logger;
        private readonly ISerialMixInstrumentDriver _driver;
        public ComPortSetup(ISerialMixInstrumentDriver driver, ILogger logger)
        {
            _driver = driver;
            _logger = logger;
            InitializeComponent();
            InitializeScaleBrands();
        }

        private void ComPortSetup_OnLoaded(object sender, RoutedEventArgs e)
        {
            // This entry has an empty ComPort, and Confirm treats an empty port as the
            // disconnected mode.
            CmbPorts.Items.Add(new ComDevice
            {
                ComPort = string.Empty,
                Name = TranslationManager.Translate(TranslationKeys.TextUnconnected)
            });

            if (Settings.Default.UseDisconnectedScale)
            {
                //disconnected is selected by default is was in settings!
                CmbPorts.SelectedIndex = 0;
            }

            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE Caption like '%(COM%'"))
            {
                var portnames = System.IO.Ports.SerialPort.GetPortNames();
                var ports = searcher.Get()
                    .Cast<ManagementBaseObject>().Where(p => !string.IsNullOrEmpty(p["Caption"].ToString()))
                    .Select(p => p["Caption"].ToString());

                // ComPort is the first port name whose "(NAME)" appears in the caption, or null if
                // none does; for example, caption "USB Serial Port (COM3)" with names COM1 and
                // COM3 gives COM3. Ordering is by string, so null sorts first and COM10 sorts
                // before COM3.
                var comDevices = ports.Select(x => new ComDevice
                {
                    ComPort = portnames.FirstOrDefault(port => x.Contains("(" + port + ")")),
                    Name = x
                }).OrderBy(x => x.ComPort);

                foreach (var comDevice in comDevices)
                {
                    CmbPorts.Items.Add(comDevice);
                    // If several devices share the saved port, the last one added stays selected.
                    if (!Settings.Default.UseDisconnectedScale && comDevice.ComPort == Settings.Default.RENNEDOR_ComPort)
                    {
                        CmbPorts.SelectedItem = comDevice;
                    }
                }
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            _logger.LogInfo("Start");

            var selectedItem = CmbPorts.SelectedItem as ComDevice;
            var selectedScale = CmdScaleBrand.SelectedItem as string;

            // A missing selection still closes the window, with DialogResult false and no settings
            // passed to the driver.
            if (selectedItem == null || selectedScale == null)
            {
                DialogResult = false;
                _logger.LogWarning("No COM port or scale selected");
            }
            else
            {
                // The disconnected flag is true for the unconnected entry and also for a device
                // whose port name could not be matched, because both have an empty or null
                // ComPort.
                _driver.SetComPortConfig(string.IsNullOrEmpty(selectedItem.ComPort), selectedScale, selectedItem.ComPort);
                DialogResult = true;
                _logger.LogInfo("COM port settings saved");
            }

            _logger.LogInfo("Finish");
            Close();
        }

        private void InitializeScaleBrands()
        {
            CmdScaleBrand.Items.Clear();
            CmdScaleBrand.Items.Add("Sartorius");
            CmdScaleBrand.Items.Add("Mettler");

            foreach (var item in CmdScaleBrand.Items)
            {
                // Matching ignores case; if the saved brand matches neither item, nothing is
                // selected and Confirm rejects the dialog until the user picks one.
                if (((string)item).ToUpperInvariant().Equals(Settings.Default.ScaleBrand.ToUpperInvariant()))
                {
                    CmdScaleBrand.SelectedItem = item;
                }
            }
        }
    }
}
