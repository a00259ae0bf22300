/*
 * Default IUiInstrumentElementProvider, used directly or as a base for driver-specific providers.
 * It turns one driver into a single category whose instruments are mapped to UI models with a
 * Rename action, and it returns empty option and storage lists. Subclasses customise it by
 * overriding MapToInstrument, GetInstrumentCategories and the menu methods.
 * GetInstrumentCategories calls MapToInstrument for each instrument, so an override there changes
 * every listed entry.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Translations;
using AN.IM.Shared.Logger;
using AN.InstrumentManager.UI.Caching;
using AN.InstrumentManager.UI.InstrumentEngine.UI.Models;
using AN.InstrumentManager.UI.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using AN.InstrumentManager.UI.Helpers;
using Instrument = AN.InstrumentManager.UI.InstrumentEngine.UI.Models.Instrument;
using MenuAction = AN.InstrumentManager.UI.InstrumentEngine.UI.Models.MenuAction;

namespace AN.InstrumentManager.UI.InstrumentEngine.UI.UiElements
{
    public class DefaultUiInstrumentElementProvider : IUiInstrumentElementProvider
    {
        /// <summary>
        /// Fixed at construction; derived providers pass their own value, e.g. 50 and 90.
        /// </summary>
        private readonly int _listingPriority;

        private readonly IInstrumentDriver _driver;
        protected readonly ILogger _logger;
        protected readonly ITranslationsService _translationService;

        public DefaultUiInstrumentElementProvider(IInstrumentDriver driver, int listingPriority,
            ITranslationsService translationsService, ILogger logger)
        {
            _driver = driver;
            _listingPriority = listingPriority;
            _translationService = translationsService;
            _logger = logger;
        }

        public int GetListingPriority() => _listingPriority;

        public virtual IEnumerable<MenuAction> GetOptionMenuItems()
        {
            return Array.Empty<MenuAction>();
        }

        public virtual IEnumerable<InstrumentCategory> GetInstrumentCategories()
        {
            return new[]
            {
                new InstrumentCategory
                {
                    // The driver's connection error is shown only when it lists no instruments;
                    // once any instrument is present the category carries null. Instruments are
                    // mapped through the virtual MapToInstrument, so a subclass override decides
                    // each entry's label and actions.
                    Label = _driver.DisplayName,
                    ConnectionStateError = _driver.Instruments.Any() ? null : _driver.ConnectionStateError,
                    Instruments = _driver.Instruments.Select(MapToInstrument).ToList()
                }
            };
        }

        public virtual IEnumerable<StorageCollection> GetStorageTreeItems()
        {
            return Array.Empty<StorageCollection>();
        }

        protected virtual Instrument MapToInstrument(IInstrument instrument)
        {
            var instrumentToAdd = new Instrument();
            instrumentToAdd.Id = instrument.Id;
            instrumentToAdd.Label = GetInstrumentDescription(instrument);
            instrumentToAdd.IsActive = instrument.IsActive;
            // A one-element array; derived classes either replace it or copy it to append further
            // actions.
            instrumentToAdd.MenuActions = new[]
            {
                new MenuAction
                {
                    Label = _translationService.Translate(TranslationKeys.Rename),
                    Action = () => RenameInstrument(instrument)
                }
            };
            return instrumentToAdd;
        }

        protected virtual string GetInstrumentDescription(IInstrument instrument)
        {
            var instrumentName = InstrumentNameHelper.GetInstrumentName(instrument.SerialNumber, instrument.InstrumentType);
            // Without a stored name the instrument formats itself via ToShortString. With one, an
            // active instrument gets a prefix: stored name "Lab 2" is shown as the translated
            // Active text, then ": ", then "Lab 2"; an inactive one shows just "Lab 2".
            if (instrumentName == null)
            {
                return instrument.ToShortString(instrument.IsActive);
            }

            return instrument.IsActive
                ? _translationService.Translate(TranslationKeys.Active) + ": " + instrumentName
                : instrumentName;
        }

        private void RenameInstrument(IInstrument instrument)
        {
            var instrumentName = InstrumentNameHelper.GetInstrumentName(instrument.SerialNumber, instrument.InstrumentType);
            // The rename dialog is prefilled with the stored name, falling back to the
            // instrument's own Name when none exists.
            var nameToUse = instrumentName ?? instrument.Name;
            var renameSetup = new RenameSetup(_driver, instrument.Id, nameToUse, _logger);
            renameSetup.ShowDialog();
        }
    }
}
