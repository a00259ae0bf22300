/*
 * Builds the UI entries for Automatchic Vision instruments on top of the default provider. Each
 * instrument mapped by the base class gets extra menu actions: Wi-Fi setup for USB connections
 * only, and awake time for every such instrument. The options menu offers a network adapter
 * dialog, and the storage tree shows worklists read from the shared IMCache. The menu actions only
 * capture the instrument and open modal views when invoked, so nothing reaches the driver until
 * the user picks one.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.Translations;
using AN.IM.Shared.Logger;
using AN.InstrumentManager.UI.Caching;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.InstrumentEngine.Drivers;
using AN.InstrumentManager.UI.InstrumentEngine.Instruments;
using AN.InstrumentManager.UI.InstrumentEngine.UI.Models;
using AN.InstrumentManager.UI.Views;
using System.Collections.Generic;
using System.Linq;
using AN.InstrumentManager.Common.Enums;
using MenuAction = AN.InstrumentManager.UI.InstrumentEngine.UI.Models.MenuAction;

namespace AN.InstrumentManager.UI.InstrumentEngine.UI.UiElements
{
    public class AutomatchicVisionElementProvider : DefaultUiInstrumentElementProvider
    {
        /// <summary>
        /// Same object as the base driver, kept with its concrete type for Instruments,
        /// InstrumentType and the dialogs.
        /// </summary>
        private readonly AutomatchicVisionDriver _amvDriver;

        /// <summary>
        /// Listing priority 50 sorts this provider relative to others, e.g. the RENNEDOR Vision provider
        /// uses 90.
        /// </summary>
        public AutomatchicVisionElementProvider(AutomatchicVisionDriver driver,
            ITranslationsService translationsService, ILogger logger)
            : base(driver, 50, translationsService, logger)
        {
            _amvDriver = driver;
        }

        protected override Models.Instrument MapToInstrument(IInstrument instrument)
        {
            var defaultInstrument = base.MapToInstrument(instrument);

            // Instruments of any other type keep only the base Rename action.
            if (!(instrument is AutomatchicVisionInstrument amv))
            {
                return defaultInstrument;
            }

            // Copied into a list so the base actions such as Rename stay first and the extra ones
            // are appended after them.
            var menuData = defaultInstrument.MenuActions.ToList();
            // Exact, case-sensitive match on the connection type string; every other connection
            // gets no Wi-Fi entry.
            if (amv.ConnectionType == "USB")
            {
                menuData.Add(
                    new MenuAction
                    {
                        Label = _translationService.Translate(TranslationKeys.SetWifiNetwork),
                        Action = () => SetupWifi(amv),
                        Disabled = _amvDriver.Instruments.Any(i => i.SerialNumber == amv.SerialNumber && i.ConnectionType != "USB")
                    });
            }

            menuData.Add(
                new MenuAction
                {
                    Label = _translationService.Translate(TranslationKeys.SetAwakeTime), Action = () => SetWakeTime(amv)
                });

            defaultInstrument.MenuActions = menuData;

            return defaultInstrument;
        }

        public override IEnumerable<MenuAction> GetOptionMenuItems()
        {
            return new[]
            {
                new MenuAction
                {
                    Label = _translationService.Translate(TranslationKeys.MenuOptionsNetwork),
                    Action = SetupNetworkConfig
                }
            };
        }

        public override IEnumerable<StorageCollection> GetStorageTreeItems()
        {
            // Yields zero, one or two collections: the instrument worklist, then the client app
            // worklist, with any missing cache entry dropped.
            return new List<StorageCollection>
            {
                GetWorklistFromCache(CacheKeys.WorklistInstrument),
                GetWorklistFromCache(CacheKeys.WorklistClientApp)
            }.Where(c=>c != null).ToArray();
        }

        private StorageCollection GetWorklistFromCache(CacheKeys cacheKey)
        {
            var cachedWorklist = IMCache.Cache.GetWorklist(_amvDriver.InstrumentType, cacheKey);

            if (cachedWorklist == null)
            {
                return null;
            }

            var worklistStorageItems = new List<StorageItem>();

            // Records are listed by Name using AlphanumComparer, so the order of the cached
            // records is not kept.
            foreach (var item in cachedWorklist.WorklistRecords
                .Select(r => r)
                .OrderBy(o => o.Name, new AlphanumComparer()))
            {
                var carDetailsDescription = item.Name;
                // Coarseness is shown only when above -1 and only together with a make. For
                // example, "W12" with make "Ford" and coarseness 3 gives "W12 (Ford, 3)"; with
                // coarseness -1 it gives "W12 (Ford)"; with an empty make it gives just "W12".
                if (!string.IsNullOrEmpty(item.Carmake) && item.Coarseness > -1)
                {
                    carDetailsDescription = $"{carDetailsDescription} ({item.Carmake}, {item.Coarseness})";
                }
                else if (!string.IsNullOrEmpty(item.Carmake))
                {
                    carDetailsDescription = $"{carDetailsDescription} ({item.Carmake})";
                }

                // ShowImage mirrors the record's Measured flag.
                worklistStorageItems.Add(new StorageItem
                    {Label = carDetailsDescription, ShowImage = item.Measured});
            }

            // The header holds the type name, the instrument ID and the total record count, e.g.
            // "<type name> (ID) - 12" for twelve records.
            return new StorageCollection
            {
                Label = $"{InstrumentTypeHelper.GetNameString(_amvDriver.InstrumentType)} ({cachedWorklist.InstrumentID}) - {cachedWorklist.WorklistRecords.Count}",
                Items = worklistStorageItems
            };
        }

        private void SetWakeTime(AutomatchicVisionInstrument instrument)
        {
            // The awake time dialog is keyed by instrument Id, while the Wi-Fi dialog below uses
            // the serial number. ShowDialog blocks until the user closes it.
            var view = new AMVAwakeTimeConfig(_amvDriver, instrument.Id);
            view.ShowDialog();
        }

        private void SetupWifi(AutomatchicVisionInstrument instrument)
        {
            var view = new WifiSetupView(_amvDriver, instrument.SerialNumber, _logger);
            view.ShowDialog();
        }

        private void SetupNetworkConfig()
        {
            var networkAdapterSetup = new NetworkAdapterSetup(_logger);
            networkAdapterSetup.ShowDialog();
        }
    }
}
