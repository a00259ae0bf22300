/*
 * Builds a Unity container for Web API dependency resolution. The print service is mapped by type.
 * The store manager, the instrument engine API service and the settings are resolved through
 * factories that return instances held elsewhere, so Web API and the MVVM Light SimpleIoc
 * container hand out the same objects.
 */
using AN.InstrumentManager.UI.InstrumentEngine.Api;
using AN.InstrumentManager.UI.Services.Print;
using AN.InstrumentManager.UI.Stores;
using GalaSoft.MvvmLight.Ioc;
using Unity;
using Unity.WebApi;

namespace AN.InstrumentManager.UI.App_Start
{
    /// <summary>
    /// Specifies the Unity configuration for the main container.
    /// </summary>
    public static class UnityConfig
    {
        /// <summary>
        /// Each call builds a separate container, so factory registrations live only in the
        /// resolver returned here.
        /// </summary>
        public static UnityDependencyResolver RegisterComponents()
        {
            var container = new UnityContainer();

            #region Register custom objects

            // Print
            container.RegisterType<IPrintService, PrintService>();

            // 'ViewModelLocator' object to enable correct dependancy injection
            container.RegisterFactory<IStoreManager>(p => SimpleIoc.Default.GetInstance<AN.InstrumentManager.UI.Stores.IStoreManager>());

            // 'InstrumentEngineApiService' registered on container for easier dependancy injection
            container.RegisterFactory<AN.InstrumentManager.UI.InstrumentEngine.Api.IInstrumentEngineApiService>(p => SimpleIoc.Default
                .GetInstance<AN.InstrumentManager.UI.InstrumentEngine.Api.IInstrumentEngineApiService>());

            #endregion [/ Register custom objects]

            #region Register Settings

            // Each resolve returns the static default settings instance rather than a new object.
            container.RegisterFactory<AN.InstrumentManager.UI.Properties.Settings>(p => AN.InstrumentManager.UI.Properties.Settings.Default);
            #endregion Register Settings end

            // return container
            return new UnityDependencyResolver(container);
        }

    }
}
