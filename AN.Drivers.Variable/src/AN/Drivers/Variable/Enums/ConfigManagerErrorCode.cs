/*
 * Maps the numeric problem codes that Windows Configuration Manager reports for a device to names,
 * with 0 meaning the device works. A raw code converts by cast, so each member's position is its
 * value.
 */
namespace AN.Drivers.Variable.Enums
{
    internal enum ConfigManagerErrorCode
    {
        DeviceWorkingProperly = 0, // CONFIGRET value
        DeviceNotConfiguredCorrectly = 1, // CM_PROB value
        /// <summary>
        /// Implicit values count on from 1, so WindowsCannotLoadDriver is 2, DeviceDisabled is 22
        /// and WindowsCannotLoadDrivers is 31; reordering the members changes which name a code
        /// maps to.
        /// </summary>
        WindowsCannotLoadDriver,
        DriverCorruptedOrSystemRunningLowMemoryOrResources,
        DriversOrRegistryCorrupted,
        WindowsCannotManageDriverResource,
        BootConfigurationConflictsWithOtherDevices,
        CannotFilter,
        DriverLoaderMissing,
        ControllingFirmwareReportingResourcesIncorrectly,
        DeviceCannotStart,
        DeviceFailed,
        DeviceCannotFindFreeRresourcesToUse,
        WindowsCannotVerifyDeviceResources,
        DeviceCannotWorkUntilRestartingComputer,
        DeviceNotWorkingProperlyDueToReEnumerationProblem,
        WindowsCannotIdentifyAllResources,
        DeviceAskingUnknownResourceRype,
        ReinstallDeviceDrivers,
        FailureUsingVxDLoader,
        RegistryMightBeCorrupted,
        SystemFailureTryChangingDriverWindowsRemovingDevice,
        DeviceDisabled,
        SystemFailureTryChangingDriver,
        DeviceNotPresentOrWorkingProperlyOrNotAllDriversInstalled,
        WindowsSettingUpDevice ,
        WindowsStillSettingUpDevice,
        NoValidLogConfiguration,
        DriversNotInstalled,
        DeviceDisabledBecauseFirmwareDidNotGiveRequiredResources,
        DeviceUsingIRQUsedByAnotherDevice,
        WindowsCannotLoadDrivers
    }
}
