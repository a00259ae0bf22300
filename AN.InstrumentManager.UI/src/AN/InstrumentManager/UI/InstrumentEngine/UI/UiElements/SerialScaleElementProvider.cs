/*
 * Adds a COM port setup entry to the menus of the default element provider for serial scale
 * instruments: once on every category the base returns, and once in the options menu. Both entries
 * open a modal dialog built on the mix driver. When the dialog is confirmed, the chosen scale
 * brand and port are written to application settings and saved, and an empty port string selects a
 * disconnected scale.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.InstrumentEngine.Drivers;
using AN.InstrumentManager.UI.InstrumentEngine.UI.Models;
using AN.InstrumentManager.UI.Properties;
using AN.InstrumentManager.UI.Views;
using AN.IM.Shared.Logger;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AN.InstrumentManager.UI.InstrumentEngine.UI.UiElements
{
    /// <summary>
    /// Provides the scale UI elements
    /// </summary>
    /// <seealso cref="AN.InstrumentManager.UI.InstrumentEngine.UI.UiElements.DefaultUiInstrumentElementProvider" />
    public class SerialScaleElementProvider : DefaultUiInstrumentElementProvider
    {
        /// <summary>
        /// Used only to build the COM port setup dialog.
        /// </summary>
        private readonly ISerialMixInstrumentDriver _mixDeviceDriver;

        /// <summary>
        /// Initializes a new instance of the <see cref="SerialScaleElementProvider"/> class.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="mixDriver">The driver for scale.</param>
        /// <param name="translationsService">The translations service.</param>
        /// <param name="logger"></param>
        public SerialScaleElementProvider(IInstrumentDriver driver, ISerialMixInstrumentDriver mixDriver, ITranslationsService translationsService, ILogger logger)
            : base(driver, 100, translationsService, logger)
        {
            _mixDeviceDriver = mixDriver;
        }

        /// <summary>
        /// Gets the instrument categories.
        /// </summary>
        /// <returns>Instrument categories collection</returns>
        public override IEnumerable<InstrumentCategory> GetInstrumentCategories()
        {
            // Materialized so the menu assignments below land on the same category objects that
            // are returned, not on a sequence that could be enumerated again.
            var categories = base.GetInstrumentCategories().ToArray();

            foreach (var category in categories)
            {
                // Replaces any menu actions the base set on the category rather than appending to
                // them.
                category.MenuActions = new[]
                {
                    new MenuAction
                    {
                        Label = _translationService.Translate(TranslationKeys.MenuOptionsComPort), 
                        Action = ComPortSetup
                    }
                };
            }

            return categories;
        }

        /// <summary>
        /// Gets the option menu items.
        /// </summary>
        /// <returns>Option menu items</returns>
        public override IEnumerable<MenuAction> GetOptionMenuItems()
        {
            return new[]
            {
                new MenuAction
                {
                    Label = _translationService.Translate(TranslationKeys.MenuOptionsComPort),
                    Action = ComPortSetup
                }
            };
        }

        private void ComPortSetup()
        {
            var comPortDialog = new ComPortSetup(_mixDeviceDriver, _logger);
            // ShowDialog returns a nullable bool, and only true saves anything; false or null
            // leaves settings untouched.
            var result = comPortDialog.ShowDialog();

            if (result.HasValue && result.Value)
            {
                // Cleared first so choosing a real port undoes an earlier disconnected setting; if
                // no port is selected at all, the flag still ends up false.
                Settings.Default.UseDisconnectedScale = false;
                var rennedorComPort = comPortDialog.CmbPorts.SelectedItem as ComDevice;
                // Null when nothing is selected, in which case the stored brand is kept.
                var scaleBrand = comPortDialog.CmdScaleBrand.SelectedItem as string;
                if (scaleBrand != null)
                {
                    Settings.Default.ScaleBrand = scaleBrand;
                }

                // An empty port means a disconnected scale, and the previously stored port is left
                // as it was.
                if (rennedorComPort != null && rennedorComPort.ComPort == string.Empty)
                {
                    Settings.Default.UseDisconnectedScale = true;
                }
                else if(rennedorComPort != null)
                {
                    Settings.Default.RENNEDOR_ComPort = rennedorComPort.ComPort;
                }

                // The values set above stay in memory until this call persists them.
                Settings.Default.Save();
            }
        }
    }
}
