/*
 * Presents RENNEDOR Vision devices from an IPMAVisionDriver with listing priority 90, treating
 * devices found by discovery differently from ones entered by hand. The category gets an Add
 * Device action, and the options menu offers the same setup dialog. A discovered device can only
 * be renamed, while a manually configured one can be edited in full or removed through the driver.
 * Manual devices carry a GUID in their Id, which is parsed before it reaches the setup dialog or
 * DeleteManualDevice.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Translations;
using AN.IM.Shared.Logger;
using AN.InstrumentManager.UI.InstrumentEngine.Drivers;
using AN.InstrumentManager.UI.InstrumentEngine.Instruments;
using AN.InstrumentManager.UI.InstrumentEngine.UI.Models;
using AN.InstrumentManager.UI.Views;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using Instrument = AN.InstrumentManager.UI.InstrumentEngine.UI.Models.Instrument;
using MenuAction = AN.InstrumentManager.UI.InstrumentEngine.UI.Models.MenuAction;
using System;

namespace AN.InstrumentManager.UI.InstrumentEngine.UI.UiElements
{
    public class RennedorVisionElementProvider : DefaultUiInstrumentElementProvider
    {
        /// <summary>
        /// The driver kept with its concrete type, needed by the setup dialogs and by
        /// DeleteManualDevice.
        /// </summary>
        private readonly IPMAVisionDriver _rennedorVisionDriver;

        public RennedorVisionElementProvider(IPMAVisionDriver driver,
            ITranslationsService translationsService, ILogger logger) : base(driver, 90, translationsService, logger)
        {
            _rennedorVisionDriver = driver;
        }

        public override IEnumerable<InstrumentCategory> GetInstrumentCategories()
        {
            // Materialized once so the categories given the menu are the very objects returned; a
            // lazily built sequence would otherwise produce fresh categories without the menu on
            // the next enumeration.
            var detailsItems = base.GetInstrumentCategories().ToArray();
            foreach (var item in detailsItems)
            {
                // Replaces any category-level actions with the single Add Device entry.
                item.MenuActions = new[]
                {
                    new MenuAction
                    {
                        Label = _translationService.Translate(TranslationKeys.AddDevice),
                        Action = AddRennedorVision
                    }
                };
            }

            return detailsItems;
        }

        protected override Instrument MapToInstrument(IInstrument instrument)
        {
            var menuItem = base.MapToInstrument(instrument);

            // Non-RENNEDOR Vision instruments get no actions at all, not even the base Rename.
            if (!(instrument is RENNEDORVisionInstrument rennedorVisionInstrument))
            {
                menuItem.MenuActions = Array.Empty<MenuAction>();
                return menuItem;
            }

            // Discovered devices get only Edit, which opens a plain rename. Manual ones get Edit,
            // which opens the full setup with name and TCP address, plus Remove. Both Edit entries
            // share one label but run different dialogs.
            menuItem.MenuActions = rennedorVisionInstrument.IsDiscovered
                ? new[]
                {
                    new MenuAction
                    {
                        Label = _translationService.Translate(TranslationKeys.Edit),
                        Action = () => RenameDiscoveredRennedorVision(rennedorVisionInstrument)
                    }
                }
                : new[]
                {
                    new MenuAction
                    {
                        Label = _translationService.Translate(TranslationKeys.Edit),
                        Action = () => EditManualConfiguredRennedorVision(rennedorVisionInstrument)
                    },
                    new MenuAction
                    {
                        Label = _translationService.Translate(TranslationKeys.Remove),
                        Action = () => RemoveRennedorVision(rennedorVisionInstrument)
                    }
                };

            return menuItem;
        }

        public override IEnumerable<MenuAction> GetOptionMenuItems()
        {
            return new[]
            {
                new MenuAction
                {
                    Label = _translationService.Translate(TranslationKeys.MenuOptionsRENNEDORSetup),
                    Action = AddRennedorVision
                }
            };
        }

        private void RenameDiscoveredRennedorVision(RENNEDORVisionInstrument instrument)
        {
            var renameSetup = new RenameSetup(_rennedorVisionDriver, instrument.Id, instrument.Name, _logger);
            renameSetup.ShowDialog();
        }

        private void EditManualConfiguredRennedorVision(RENNEDORVisionInstrument instrument)
        {
            // Guid.Parse throws FormatException if the Id is not in GUID form.
            var manualDeviceId = Guid.Parse(instrument.Id);
            var rennedorVisionSetup =
                new RENNEDORVisionSetup(_rennedorVisionDriver, manualDeviceId, instrument.Name, instrument.TcpAddress, _logger);
            rennedorVisionSetup.ShowDialog();
        }

        /// <summary>
        /// async void: the menu action cannot await it, so a failure of DeleteManualDevice is caught
        /// and logged here.
        /// </summary>
        private async void RemoveRennedorVision(RENNEDORVisionInstrument instrument)
        {
            try
            {
                var manualDeviceId = Guid.Parse(instrument.Id);
                // Deletion goes through the driver. Any exception, including a parse failure just
                // above, ends up in the log rather than reaching the caller.
                await _rennedorVisionDriver.DeleteManualDevice(manualDeviceId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, ex);
            }
        }

        private void AddRennedorVision()
        {
            // The constructor without an Id opens the dialog for a new device. The same handler
            // serves the category's Add Device action and the options menu entry.
            var rennedorVisionSetup = new RENNEDORVisionSetup(_rennedorVisionDriver, _logger);
            rennedorVisionSetup.ShowDialog();
        }
    }
}
