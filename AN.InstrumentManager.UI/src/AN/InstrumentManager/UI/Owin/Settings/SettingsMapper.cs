/*
 * Extension methods that copy values field by field between the persisted Properties.Settings and
 * the sectioned SettingsApiModel. ToSettingsApiModel builds new section objects on each call, and
 * ApplySettingsApiModel writes the sections back onto the settings object. Applying does not call
 * Save, so the values are persisted only if the caller saves them. InstrumentEngine reads
 * ScaleBrand, UseDisconnectedScale and AMX_UseInstrument only when it builds drivers, so changes
 * to them take effect at the next driver initialization.
 */
#nullable disable
namespace AN.InstrumentManager.UI.Owin.Settings
{
    using SettingModels;
    using System;

    internal static class SettingsMapper
    {
        public static SettingsApiModel ToSettingsApiModel(this Properties.Settings localSettings, Stores.Store store)
        {
            // A null argument of either kind throws before any section is built.
            if (localSettings == null || store == null)
            {
                throw new ArgumentNullException("Parameters cannot be null");
            }
            // Every section is a new object on each call, but the store is placed into the model
            // as passed in.
            return new SettingsApiModel
            {
                Instruments = new Instruments
                {
                    InstrumentsNames = localSettings.InstrumentNames,
                    UseAM6I = localSettings.AM6I_UseInstrument,
                    UseAMX = localSettings.AMX_UseInstrument,
                    UseAMV = localSettings.AMV_UseInstrument,
                    UseFractal = localSettings.Fractal_UseInstrument,
                    UseStub = localSettings.Stub_UseInstrument,
                },
                Telemetry = new Telemetry
                {
                    Enabled = localSettings.TelemetryEnabled,
                },
                Endpoints = new Endpoints
                {
                    WebApi = localSettings.WebApiUrl
                },
                SerialScaleSettings = new SerialScaleSettings
                {
                    ComPort = localSettings.RENNEDOR_ComPort,
                    TcpAddress = localSettings.RENNEDOR_TcpAddress,
                    TcpPort = localSettings.RENNEDOR_TcpPort,
                    UseSerialScale = localSettings.RENNEDOR_UseSerialScale,
                    UseStub = localSettings.RENNEDOR_UseStub,
                    Brand = localSettings.ScaleBrand,
                    UseDisconnected = localSettings.UseDisconnectedScale
                },
                AMVSettings = new AMVSettings
                {
                    DefaultNetworkAdaptorId = localSettings.AMV_DefaultNetworkAdaptorId,
                    MinimumFirmwareVersion = localSettings.AMV_MinimumFirmwareVersion,
                    OnlyUSBConnection = localSettings.AMV_OnlyUSBConnection
                },
                AMXSettings = new AMXSettings
                {
                    MinimumFirmwareVersion = localSettings.AMX_MinimumFirmwareVersion,
                },
                Store = store
            };
        }

        public static void ApplySettingsApiModel(this Properties.Settings localSettings, SettingsApiModel apiModel)
        {
            // Only apiModel is checked; the sections are dereferenced without checks, so a null
            // section throws partway through, after the earlier fields have already been written.
            if (apiModel == null)
            {
                throw new ArgumentNullException("Parameters cannot be null");
            }
            // Store is not copied back; every other section's values overwrite the local settings.
            localSettings.InstrumentNames = apiModel.Instruments.InstrumentsNames;
            localSettings.AMV_UseInstrument = apiModel.Instruments.UseAMV;
            localSettings.AM6I_UseInstrument = apiModel.Instruments.UseAM6I;
            localSettings.AMX_UseInstrument = apiModel.Instruments.UseAMX;
            localSettings.Fractal_UseInstrument = apiModel.Instruments.UseFractal;
            localSettings.Stub_UseInstrument = apiModel.Instruments.UseStub;
            localSettings.TelemetryEnabled = apiModel.Telemetry.Enabled;
            localSettings.WebApiUrl = apiModel.Endpoints.WebApi;
            // The serial scale section goes back into the RENNEDOR_* settings, the reverse of
            // ToSettingsApiModel.
            localSettings.RENNEDOR_ComPort = apiModel.SerialScaleSettings.ComPort;
            localSettings.RENNEDOR_TcpAddress = apiModel.SerialScaleSettings.TcpAddress;
            localSettings.RENNEDOR_TcpPort = apiModel.SerialScaleSettings.TcpPort;
            localSettings.RENNEDOR_UseSerialScale = apiModel.SerialScaleSettings.UseSerialScale;
            localSettings.RENNEDOR_UseStub = apiModel.SerialScaleSettings.UseStub;
            // These two values decide which scale driver InstrumentEngine creates and which driver
            // MixHubHelper reads the active instrument from.
            localSettings.ScaleBrand = apiModel.SerialScaleSettings.Brand;
            localSettings.UseDisconnectedScale = apiModel.SerialScaleSettings.UseDisconnected;
            localSettings.AMV_DefaultNetworkAdaptorId = apiModel.AMVSettings.DefaultNetworkAdaptorId;
            localSettings.AMV_MinimumFirmwareVersion = apiModel.AMVSettings.MinimumFirmwareVersion;
            localSettings.AMV_OnlyUSBConnection = apiModel.AMVSettings.OnlyUSBConnection;
            localSettings.AMX_MinimumFirmwareVersion = apiModel.AMXSettings.MinimumFirmwareVersion;
        }
    }
}
