//------------------------------------------------------------------------------
// The user settings the program reads and writes (Properties.Settings.Default), with the
// defaults App.config repeats.
//------------------------------------------------------------------------------

namespace AN.InstrumentManager.UI.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TelemetryKey
        {
            get
            {
                return ((string)(this["TelemetryKey"]));
            }
            set
            {
                this["TelemetryKey"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TelemetryEnabled
        {
            get
            {
                return ((bool)(this["TelemetryEnabled"]));
            }
            set
            {
                this["TelemetryEnabled"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowInfoLogs
        {
            get
            {
                return ((bool)(this["ShowInfoLogs"]));
            }
            set
            {
                this["ShowInfoLogs"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:10780/")]
        public string WebApiUrl
        {
            get
            {
                return ((string)(this["WebApiUrl"]));
            }
            set
            {
                this["WebApiUrl"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("en")]
        public string CurrentLocale
        {
            get
            {
                return ((string)(this["CurrentLocale"]));
            }
            set
            {
                this["CurrentLocale"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CallUpgrade
        {
            get
            {
                return ((bool)(this["CallUpgrade"]));
            }
            set
            {
                this["CallUpgrade"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DefaultPrinter
        {
            get
            {
                return ((string)(this["DefaultPrinter"]));
            }
            set
            {
                this["DefaultPrinter"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DefaultPrintFormat
        {
            get
            {
                return ((string)(this["DefaultPrintFormat"]));
            }
            set
            {
                this["DefaultPrintFormat"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DefaultPrintMarginTop
        {
            get
            {
                return ((int)(this["DefaultPrintMarginTop"]));
            }
            set
            {
                this["DefaultPrintMarginTop"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DefaultPrintMarginBottom
        {
            get
            {
                return ((int)(this["DefaultPrintMarginBottom"]));
            }
            set
            {
                this["DefaultPrintMarginBottom"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DefaultPrintMarginLeft
        {
            get
            {
                return ((int)(this["DefaultPrintMarginLeft"]));
            }
            set
            {
                this["DefaultPrintMarginLeft"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DefaultPrintMarginRight
        {
            get
            {
                return ((int)(this["DefaultPrintMarginRight"]));
            }
            set
            {
                this["DefaultPrintMarginRight"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string InstrumentNames
        {
            get
            {
                return ((string)(this["InstrumentNames"]));
            }
            set
            {
                this["InstrumentNames"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Sartorius")]
        public string ScaleBrand
        {
            get
            {
                return ((string)(this["ScaleBrand"]));
            }
            set
            {
                this["ScaleBrand"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseDisconnectedScale
        {
            get
            {
                return ((bool)(this["UseDisconnectedScale"]));
            }
            set
            {
                this["UseDisconnectedScale"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("COM1")]
        public string RENNEDOR_ComPort
        {
            get
            {
                return ((string)(this["RENNEDOR_ComPort"]));
            }
            set
            {
                this["RENNEDOR_ComPort"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string RENNEDOR_TcpAddress
        {
            get
            {
                return ((string)(this["RENNEDOR_TcpAddress"]));
            }
            set
            {
                this["RENNEDOR_TcpAddress"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int RENNEDOR_TcpPort
        {
            get
            {
                return ((int)(this["RENNEDOR_TcpPort"]));
            }
            set
            {
                this["RENNEDOR_TcpPort"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool RENNEDOR_UseSerialScale
        {
            get
            {
                return ((bool)(this["RENNEDOR_UseSerialScale"]));
            }
            set
            {
                this["RENNEDOR_UseSerialScale"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RENNEDOR_UseStub
        {
            get
            {
                return ((bool)(this["RENNEDOR_UseStub"]));
            }
            set
            {
                this["RENNEDOR_UseStub"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AMV_OnlyUSBConnection
        {
            get
            {
                return ((bool)(this["AMV_OnlyUSBConnection"]));
            }
            set
            {
                this["AMV_OnlyUSBConnection"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00000000-0000-0000-0000-000000000000")]
        public string AMV_DefaultNetworkAdaptorId
        {
            get
            {
                return ((string)(this["AMV_DefaultNetworkAdaptorId"]));
            }
            set
            {
                this["AMV_DefaultNetworkAdaptorId"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.0")]
        public string AMV_MinimumFirmwareVersion
        {
            get
            {
                return ((string)(this["AMV_MinimumFirmwareVersion"]));
            }
            set
            {
                this["AMV_MinimumFirmwareVersion"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.0")]
        public string AMX_MinimumFirmwareVersion
        {
            get
            {
                return ((string)(this["AMX_MinimumFirmwareVersion"]));
            }
            set
            {
                this["AMX_MinimumFirmwareVersion"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AM6I_UseInstrument
        {
            get
            {
                return ((bool)(this["AM6I_UseInstrument"]));
            }
            set
            {
                this["AM6I_UseInstrument"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AMV_UseInstrument
        {
            get
            {
                return ((bool)(this["AMV_UseInstrument"]));
            }
            set
            {
                this["AMV_UseInstrument"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AMX_UseInstrument
        {
            get
            {
                return ((bool)(this["AMX_UseInstrument"]));
            }
            set
            {
                this["AMX_UseInstrument"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Fractal_UseInstrument
        {
            get
            {
                return ((bool)(this["Fractal_UseInstrument"]));
            }
            set
            {
                this["Fractal_UseInstrument"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Stub_UseInstrument
        {
            get
            {
                return ((bool)(this["Stub_UseInstrument"]));
            }
            set
            {
                this["Stub_UseInstrument"] = value;
            }
        }
    }
}
