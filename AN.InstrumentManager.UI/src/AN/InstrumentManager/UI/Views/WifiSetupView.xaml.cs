/*
 * Code-behind for a dialog that sets up Wi-Fi on an AutomatchicVision instrument chosen by serial
 * number. On load it checks that the instrument is present and connected over USB. It then fills a
 * country list, preselecting the country that matches the machine's region and adding a trailing
 * "none of the above" entry, shows the generic legal text with a language choice, and makes the
 * instrument active on the driver. Apply calls SetupWifi with the chosen country. Any exception is
 * stored in Exception rather than thrown, so callers read DialogResult and Exception after the
 * dialog closes.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using AN.InstrumentManager.Common.Extensions;
using AN.InstrumentManager.Common.LegalText;
using AN.InstrumentManager.Common.Translations;
using ColorResearch.Drivers.AutomatchicVision;
using AN.InstrumentManager.UI.Extensions;
using ComboBoxItem = AN.InstrumentManager.UI.ViewModels.ComboBoxItem;

namespace AN.InstrumentManager.UI.Views
{
    public partial class WifiSetupView
    {
        /// <summary>
        /// Fallback passed to SetupWifi when the selected item's value is not a defined
        /// EnumCountries member; a valid selection overwrites it.
        /// </summary>
        private ColorResearch.Drivers.AutomatchicVision.EnumCountries _selectCountry = (ColorResearch.Drivers.AutomatchicVision.EnumCountries)19;

        private readonly AN.InstrumentManager.UI.InstrumentEngine.Drivers.AutomatchicVisionDriver _amvDriver;

        private readonly string _serialNumber;

        private readonly AN.IM.Shared.Logger.ILogger _logger;

        public WifiSetupView(AN.InstrumentManager.UI.InstrumentEngine.Drivers.AutomatchicVisionDriver amvDriver, string serialNumber, AN.IM.Shared.Logger.ILogger logger)
        {
            _logger = logger;
            InitializeComponent();
            _amvDriver = amvDriver;
            _serialNumber = serialNumber;
        }

        /// <summary>
        /// Reset on load and set when SetupWifi throws; the dialog still ends with DialogResult
        /// true, so this is the only failure signal.
        /// </summary>
        public System.Exception Exception { get; private set; }

        /// <summary>
        /// Hard cast: throws InvalidCastException if DataContext holds another type, and yields
        /// null if no DataContext is set.
        /// </summary>
        public AN.InstrumentManager.UI.ViewModels.WifiSetupViewModel Vm
        {
            get { return (AN.InstrumentManager.UI.ViewModels.WifiSetupViewModel)DataContext; }
        }

        private void WifiSetupView_OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            _logger.LogInfo("Start");
            Exception = null;
            Vm.SubTitle = string.Format("{0} ({1})", TranslationHelper.AutomatchicVisionInstrument, _serialNumber);

            // The ?. makes a null Instruments collection give null, which leads to the warning
            // path; SingleOrDefault throws if two instruments share the serial number.
            var instrument = _amvDriver.Instruments?.FilterBySerialNumber().SingleOrDefault(i => i.SerialNumber == _serialNumber);
            if (instrument == null)
            {
                _logger.LogWarning("No active instruments");
                MessageBox.Show(this,
                    TranslationManager.Translate(TranslationKeys.MessageboxWifiNoActiveInstrument),
                    TranslationManager.Translate(TranslationKeys.CannotContinueTitle),
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                Close();
                return;
            }

            // Exact, case-sensitive match; any other connection type, including null, stops the
            // setup.
            if (instrument.ConnectionType != "USB")
            {
                _logger.LogWarning("Not connected via USB");
                MessageBox.Show(this,
                    TranslationManager.Translate(TranslationKeys.MessageboxWifiNoUsbConnection),
                    TranslationManager.Translate(TranslationKeys.CannotContinueTitle),
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                Close();
                return;
            }

            // Compared with enum member names, so a region whose English name is "France"
            // preselects only a member named France.
            var currentRegion = RegionInfo.CurrentRegion.EnglishName;
            CmbCountries.Items.Clear();
            // Starts red and turns black only when a country matches the region, prompting the
            // user to choose one.
            LblCountry.Foreground = new SolidColorBrush(Colors.Red);

            foreach (EnumCountries country in Enum.GetValues(typeof(EnumCountries)))
            {
                var item = new ComboBoxItem { Value = (int)country, Text = country.ToDescription() };
                CmbCountries.Items.Add(item);
                if (!string.IsNullOrEmpty(currentRegion) && country.ToString().Equals(currentRegion))
                {
                    CmbCountries.SelectedItem = item;
                    LblCountry.Foreground = new SolidColorBrush(Colors.Black);
                }
            }

            // CmbCountries_SelectionChanged treats the value -1 as no country and disables Apply.
            var noneItem = new ComboBoxItem { Value = -1, Text = TranslationHelper.NoneOfTheAbove };
            CmbCountries.Items.Add(noneItem);
            // With no region match, the none entry is selected and Apply stays disabled until a
            // real country is picked.
            if (CmbCountries.SelectedItem == null)
            {
                BtnApply.IsEnabled = false;
                CmbCountries.SelectedItem = noneItem;
            }

            // The legal text is always loaded for the "Generic" key, not for the preselected
            // country.
            InitializeCountry("Generic");
            // BtnApply_OnClick logs ActiveInstrument.Id, so the instrument must become active
            // here, before Apply can be used.
            _amvDriver.SetActiveInstrument(instrument.Id);
            _logger.LogInfo("Finish");
        }

        /// <summary>
        /// Fills the Wi-Fi warning and the country prompt for the given key and lists its
        /// languages; the selector is hidden but keeps its layout space when there are none.
        /// </summary>
        private void InitializeCountry(string currentCountry)
        {
            _logger.LogInfo("Start");
            var legalText = Vm.LegalTexts.TextFromCountry(currentCountry);
            var languages = Vm.LegalTexts.GetLanguages(currentCountry);
            TbConfirmWifiUsage_Legal.Text = legalText.WarningWifi;
            LblCountry.Text = legalText.PleaseSelectCountry;

            var languageList = languages.ToList();
            if (languageList.Any())
            {
                SPLegalTextLanguageSelection.Visibility = Visibility.Visible;
                CmbLegalTextLanguage.Items.Clear();
                foreach (var language in languageList)
                {
                    CmbLegalTextLanguage.Items.Add(language);
                }

                // Set after refilling; this selection has no removed item, so
                // CmbLegalTextLanguage_SelectionChanged ignores it.
                CmbLegalTextLanguage.SelectedItem = legalText.Language;
            }
            else
            {
                SPLegalTextLanguageSelection.Visibility = Visibility.Hidden;
            }

            _logger.LogInfo("Finish");
        }

        private void BtnApply_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            _logger.LogInfo("Start");
            // Apply does nothing once an error has been stored.
            if (Exception != null)
                return;

            if (string.IsNullOrEmpty(CmbCountries.Text))
                return;

            var selectedItem = CmbCountries.SelectedItem as ComboBoxItem;
            if (selectedItem == null)
                return;

            // A value that EnumCountries does not define leaves the previous or default country in
            // place.
            if (Enum.IsDefined(typeof(EnumCountries), selectedItem.Value))
                _selectCountry = (EnumCountries)selectedItem.Value;

            // Errors are logged and kept in Exception instead of propagating to the WPF
            // dispatcher.
            try
            {
                _logger.LogInfo(string.Format("Setting up device {0} with country {1}", _amvDriver.ActiveInstrument.Id, _selectCountry));
                _amvDriver.SetupWifi(_selectCountry, true);
                _logger.LogInfo("Setting up device finished");
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex.Message, ex);
                Exception = ex;
            }

            // Set in both outcomes, which closes a window shown with ShowDialog.
            DialogResult = true;
            _logger.LogInfo("Finish");
        }

        private void BtnCancel_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            _logger.LogInfo("Start");
            DialogResult = false;
            _logger.LogInfo("Finish");
        }

        private void CmbLegalTextLanguage_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            _logger.LogInfo("Start");
            // Reacts only to a switch from one item to another; the first selection, made in
            // InitializeCountry, removes nothing and is skipped.
            if (e.AddedItems.Count != 1 || e.RemovedItems.Count != 1)
                return;

            var language = e.AddedItems[0].ToString();
            // Reloads the "Generic" text in the new language, the same key used by
            // InitializeCountry.
            var country = "Generic";
            TbConfirmWifiUsage_Legal.Text = Vm.LegalTexts.TextFromCountry(country, language).WarningWifi;
            LblCountry.Text = Vm.LegalTexts.TextFromCountry(country, language).PleaseSelectCountry;
            _logger.LogInfo("Finish");
        }

        private void CmbCountries_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            _logger.LogInfo("Start");
            // The same one-for-one check skips the selection made on load, so Apply's initial
            // enabled state comes from WifiSetupView_OnLoaded.
            if (e.AddedItems.Count != 1 || e.RemovedItems.Count != 1)
                return;

            // The none entry shows the legal warning and blocks Apply; any real country hides the
            // warning and enables Apply.
            if ((int)((ComboBoxItem)CmbCountries.SelectedValue).Value == -1)
            {
                TbConfirmWifiUsage_Legal.Visibility = Visibility.Visible;
                BtnApply.IsEnabled = false;
            }
            else
            {
                TbConfirmWifiUsage_Legal.Visibility = Visibility.Collapsed;
                BtnApply.IsEnabled = true;
            }

            _logger.LogInfo("Finish");
        }
    }
}
