/*
 * Resolves view models for XAML bindings through the MvvmLight SimpleIoc default container. The
 * constructor points the common service locator at that container and registers each view model
 * type; each property then asks the locator for an instance, which SimpleIoc creates on first
 * request and returns as the same shared instance afterward. CleanUp unregisters the types, so the
 * constructor must run before any property is read.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace AN.InstrumentManager.UI.ViewModels
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "This class is instantiated in XAML")]
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            // This must come before the registrations and before any property read, since every
            // property resolves through ServiceLocator.Current.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            // Registration only records the type; instances are built when first requested, with
            // constructor arguments such as LanguageSetupViewModel's logger resolved from the same
            // container.
            SimpleIoc.Default.Register<AMVAwakeTimeConfigViewModel>();
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<NetworkViewModel>();
            SimpleIoc.Default.Register<ComPortSetupViewModel>();
            SimpleIoc.Default.Register<RENNEDORVisionSetupViewModel>();
            SimpleIoc.Default.Register<NetworkAdapterSetupViewModel>();
            SimpleIoc.Default.Register<WifiSetupViewModel>();
            SimpleIoc.Default.Register<FirmwareUpdateViewModel>();
            SimpleIoc.Default.Register<RenameSetupViewModel>();
            SimpleIoc.Default.Register<PrintSetupViewModel>();
            SimpleIoc.Default.Register<UpdateDialogViewModel>();
            SimpleIoc.Default.Register<CacheViewModel>();
            SimpleIoc.Default.Register<LanguageSetupViewModel>();
        }
        /// <summary>
        /// Each getter returns the container's shared instance, so every binding to the same
        /// property sees one view model and its state.
        /// </summary>
        public MainViewModel Main => ServiceLocator.Current.GetInstance<MainViewModel>();
        public NetworkViewModel Network => ServiceLocator.Current.GetInstance<NetworkViewModel>();
        public CacheViewModel CacheView => ServiceLocator.Current.GetInstance<CacheViewModel>();
        public LanguageSetupViewModel LanguageSetup => ServiceLocator.Current.GetInstance<LanguageSetupViewModel>();
        public WifiSetupViewModel WifiSetup => ServiceLocator.Current.GetInstance<WifiSetupViewModel>();
        public RENNEDORVisionSetupViewModel RennedorVisionSetup => ServiceLocator.Current.GetInstance<RENNEDORVisionSetupViewModel>();
        public UpdateDialogViewModel UpdateDialog => ServiceLocator.Current.GetInstance<UpdateDialogViewModel>();
        public FirmwareUpdateViewModel FirmwareUpdateRequired => ServiceLocator.Current.GetInstance<FirmwareUpdateViewModel>();
        public ComPortSetupViewModel ComPortSetup => ServiceLocator.Current.GetInstance<ComPortSetupViewModel>();
        public NetworkAdapterSetupViewModel NetworkAdapterSetup => ServiceLocator.Current.GetInstance<NetworkAdapterSetupViewModel>();
        public RenameSetupViewModel RenameSetup => ServiceLocator.Current.GetInstance<RenameSetupViewModel>();
        public AMVAwakeTimeConfigViewModel AMVAwakeTimeConfig => ServiceLocator.Current.GetInstance<AMVAwakeTimeConfigViewModel>();
        public PrintSetupViewModel PrintSetup => ServiceLocator.Current.GetInstance<PrintSetupViewModel>();

        /// <summary>
        /// Unregistering a type also discards the instance SimpleIoc cached for it, and because the
        /// container is static this affects every locator that shares SimpleIoc.Default.
        /// </summary>
        public static void CleanUp()
        {
            SimpleIoc.Default.Unregister<MainViewModel>();
            SimpleIoc.Default.Unregister<NetworkViewModel>();
            SimpleIoc.Default.Unregister<ComPortSetupViewModel>();
            SimpleIoc.Default.Unregister<RENNEDORVisionSetupViewModel>();
            SimpleIoc.Default.Unregister<NetworkAdapterSetupViewModel>();
            SimpleIoc.Default.Unregister<WifiSetupViewModel>();
            SimpleIoc.Default.Unregister<FirmwareUpdateViewModel>();
            SimpleIoc.Default.Unregister<RenameSetupViewModel>();
            SimpleIoc.Default.Unregister<PrintSetupViewModel>();
            SimpleIoc.Default.Unregister<UpdateDialogViewModel>();
            SimpleIoc.Default.Unregister<CacheViewModel>();
            SimpleIoc.Default.Unregister<LanguageSetupViewModel>();
        }
    }
}
