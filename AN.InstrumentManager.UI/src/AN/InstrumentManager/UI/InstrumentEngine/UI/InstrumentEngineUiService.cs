/*
 * Turns an instrument engine's drivers into UI data. Each query builds one element provider per
 * driver, picked by the driver's runtime type, and sorts the providers by listing priority. It
 * then flattens their menu actions, instrument categories or storage collections into a single
 * array. The engine's update and clear events are passed on to this service's own subscribers: the
 * handlers are attached in the constructor and removed on Dispose. Initialize and Deinitialize
 * hand driver setup and cleanup straight to the engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.InstrumentEngine.Drivers;
using AN.InstrumentManager.UI.InstrumentEngine.UI.Models;
using AN.InstrumentManager.UI.InstrumentEngine.UI.UiElements;
using AN.IM.Shared.Logger;

namespace AN.InstrumentManager.UI.InstrumentEngine.UI
{
    public class InstrumentEngineUiService : IInstrumentEngineUiService, IDisposable
    {
        private readonly IInstrumentEngine _instrumentEngine;
        private readonly ILogger _logger;
        private bool _disposed;
        private readonly ITranslationsService _translationService;

        public event Action OnInstrumentsUpdated;
        public event Action OnInstrumentsCleared;

        public InstrumentEngineUiService(IInstrumentEngine instrumentEngine, ITranslationsService translationsService,
            ILogger logger)
        {
            _instrumentEngine = instrumentEngine;
            _logger = logger;
            _translationService = translationsService;
            // These subscriptions let the engine keep this service reachable until Dispose removes
            // the handlers.
            _instrumentEngine.OnInstrumentsUpdated += InstrumentsUpdated;
            _instrumentEngine.OnInstrumentsCleared += InstrumentsCleared;
        }

        public bool HasConnectedInstruments()
        {
            // Returns false when there are no drivers or every category is empty, and true as soon
            // as any category holds an instrument. Each call rebuilds all providers.
            return GetInstrumentCategories().Any(x => x.Instruments.Any());
        }

        /// <summary>
        /// Providers are created anew on every call, so no provider carries state from one query to
        /// the next.
        /// </summary>
        private IEnumerable<IUiInstrumentElementProvider> GetInstrumentElementProviders()
        {
            var drivers = _instrumentEngine.GetDrivers();

            var providers = new List<IUiInstrumentElementProvider>();
            foreach (var driver in drivers)
                switch (driver)
                {
                    // The first matching case wins, so a driver that fits more than one type gets
                    // the provider of the earliest case.
                    case BaseSerialMixInstrumentDriver serialMixInstrumentDriver:
                        providers.Add(new SerialScaleElementProvider(driver, serialMixInstrumentDriver,
                            _translationService, _logger));
                        break;
                    case AutomatchicVisionDriver automatchicVisionDriver:
                        providers.Add(new AutomatchicVisionElementProvider(automatchicVisionDriver,
                            _translationService, _logger));
                        break;
                    case IPMAVisionDriver rennedorVisionDriver:
                        providers.Add(new RennedorVisionElementProvider(rennedorVisionDriver, _translationService, _logger));
                        break;
                    default:
                        // Every driver that no case above recognises gets the default provider
                        // with DriverState.Connected.
                        providers.Add(new DefaultUiInstrumentElementProvider(driver, DriverState.Connected,
                            _translationService, _logger));
                        break;
                }

            // OrderByDescending is stable, so equal priorities keep driver order: priorities 1, 3,
            // 3 give the two 3s first, in their original order.
            return providers.OrderByDescending(x => x.GetListingPriority());
        }

        public IEnumerable<MenuAction> GetOptionMenuItems()
        {
            // ToArray fixes the result when it is called, so callers get a snapshot rather than a
            // query that would rebuild providers each time it is enumerated.
            return GetInstrumentElementProviders().Select(x => x.GetOptionMenuItems()).SelectMany(x => x).ToArray();
        }

        public IEnumerable<InstrumentCategory> GetInstrumentCategories()
        {
            return GetInstrumentElementProviders().Select(x => x.GetInstrumentCategories()).SelectMany(x => x)
                .ToArray();
        }

        public IEnumerable<StorageCollection> GetStorageItems()
        {
            return GetInstrumentElementProviders().Select(x => x.GetStorageTreeItems()).SelectMany(x => x).ToArray();
        }

        public void Initialize()
        {
            _instrumentEngine.InitializeDrivers();
        }

        public void Deinitialize()
        {
            _instrumentEngine.CleanDrivers();
        }

        private void InstrumentsUpdated()
        {
            OnInstrumentsUpdated?.Invoke();
        }

        private void InstrumentsCleared()
        {
            OnInstrumentsCleared?.Invoke();
        }

        protected virtual void Dispose(bool disposing)
        {
            // A repeat Dispose does nothing, so the handlers are removed at most once.
            if (_disposed) return;

            // Only the explicit Dispose path touches the engine; the finalizer path leaves the
            // other managed object alone.
            if (disposing)
            {
                _instrumentEngine.OnInstrumentsUpdated -= InstrumentsUpdated;
                _instrumentEngine.OnInstrumentsCleared -= InstrumentsCleared;
            }

            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            // The handlers are already removed, so the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }

        ~InstrumentEngineUiService()
        {
            Dispose(false);
        }
    }
}
