/*
 * Registers the application's services and scale drivers with the MvvmLight SimpleIoc default
 * container, so that later GetInstance calls resolve them. Interface-to-class registrations let
 * the container construct each class itself, while the factory registrations run their lambda on
 * first resolution and reuse that result. The logger's factory resolves the telemetry client from
 * the same container, so both must be registered before any logger is requested. This method has
 * to run before anything resolves these interfaces.
 */
using AN.IM.Shared.Logger;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.DeviceDiscovery;
using AN.InstrumentManager.UI.InstrumentEngine;
using AN.InstrumentManager.UI.InstrumentEngine.Api;
using AN.InstrumentManager.UI.InstrumentEngine.UI;
using AN.InstrumentManager.UI.Properties;
using AN.InstrumentManager.UI.Services.Print;
using AN.InstrumentManager.UI.Stores;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.UI.Drivers;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Owin.Hosting.Services;
using Logger = AN.IM.Shared.Logger.Logger;

namespace AN.InstrumentManager.UI
{
    public static class Dependencies
    {
        public static void InitializeDependencies()
        {
            SimpleIoc.Default.Register<IStoreManager, StoreManager>();
            // The factory returns the existing static Instance, so code using the container and
            // code using DiscoveryService.Instance share one object.
            SimpleIoc.Default.Register<IDiscoveryService>(() => DiscoveryService.Instance);
            // The telemetry key is read from settings only when the client is first resolved, not
            // when this line runs.
            SimpleIoc.Default.Register<ITelemetryClient>(() => new ApplicationInsightsTelemetryClient(Settings.Default.TelemetryKey));
            // The logger takes its telemetry client from the container rather than building its
            // own, so logs and other telemetry go through the same client. The two settings flags
            // decide whether info logs are shown and whether telemetry is sent.
            SimpleIoc.Default.Register<ILogger>(() => new Logger(Settings.Default.ShowInfoLogs, Settings.Default.TelemetryEnabled, SimpleIoc.Default.GetInstance<ITelemetryClient>()));
            SimpleIoc.Default.Register<ITranslationsService, TranslationsService>();
            SimpleIoc.Default.Register<IInstrumentEngine, InstrumentEngine.InstrumentEngine>();
            SimpleIoc.Default.Register<IInstrumentEngineUiService, InstrumentEngineUiService>();
            SimpleIoc.Default.Register<IInstrumentEngineApiService, InstrumentEngineApiService>();
            SimpleIoc.Default.Register<IPrintService, PrintService>();

            // The scale hubs of the legacy server reach the older drivers by instrument type name
            // (InstrumentDriverHelper); each is built when a hub first asks for it.
            SimpleIoc.Default.Register<IInstrumentDriver>(() => new RENNEDOR7500Driver(), InstrumentType.RENNEDOR7500Scale.GetNameString());
            // Each driver is keyed by its instrument type's name string, so a lookup must pass
            // exactly that string. An unknown name has no matching registration.
            SimpleIoc.Default.Register<IInstrumentDriver>(() => new MettlerDriver(), InstrumentType.MettlerBBA.GetNameString());
            SimpleIoc.Default.Register<IInstrumentDriver>(() => new SartoriusDriver(), InstrumentType.Sartorius.GetNameString());
            SimpleIoc.Default.Register<IInstrumentDriver>(() => new RENNEDORVisionDriver(), InstrumentType.RENNEDORVisionScale.GetNameString());
            SimpleIoc.Default.Register<IInstrumentDriver>(() => new StubScaleDriver(), InstrumentType.Stub.GetNameString());
        }
    }
}
