/*
 * Holds the string keys the UI uses to look up translated text; the field's value, not its name,
 * is what gets searched. TranslationManager.Translate hands a key to GetTranslation, which reads
 * the current-locale table when the key exists there and otherwise the default table read from the
 * embedded default JSON. A key missing from both raises TranslationKeyNotFoundException. The
 * fields are static readonly rather than const, so they cannot be case labels or attribute
 * arguments, and callers read them at run time instead of having them inlined at compile time.
 */
namespace AN.InstrumentManager.Common.Translations
{
    public static class TranslationKeys
    {
        /// <summary>
        /// A value must equal a property name under the "IM" object of the translation web API
        /// response, because ConvertJObjectToTranslations copies those names verbatim as keys. It
        /// must also appear in the embedded default JSON for the English fallback to work.
        /// </summary>
        public static readonly string DownloadNewDotnetContent = "Download_New_Dotnet";
        public static readonly string DownloadNewDotnetTitle = "Download_New_Dotnet_Title";

        #region Window Titles

        /// <summary>
        /// Changing one of these values without changing every translation source sends Translate
        /// to the default table, and makes it throw when the default table lacks the key too.
        /// </summary>
        public static readonly string AmvSetAwakeTime = "AmvSetAwakeTime_Window_Title";
        public static readonly string MainWindowTitle = "Main_Window_Title";
        public static readonly string CacheWindowTitle = "Cache_Window_Title";
        public static readonly string ComPortWindowTitle = "ComPort_Window_Title";
        public static readonly string FirmwareUpdateWindowTitle = "FirmwareUpdate_Window_Title";
        public static readonly string InstrumentLogWindowTitle = "InstrumentLog_Window_Title";
        public static readonly string RENNEDORVisionSetupWindowTitle = "RENNEDORVisionSetup_Window_Title";
        public static readonly string NetworkSetupWindowTitle = "NetworkSetup_Window_Title";
        public static readonly string PrintSetupWindowTitle = "PrintSetup_Window_Title";
        public static readonly string RenameSetupWindowTitle = "RenameSetup_Window_Title";
        public static readonly string UpdateDialogWindowTitle = "UpdateDialog_Window_Title";
        public static readonly string WifiSetupWindowTitle = "WifiSetup_Window_Title";
        public static readonly string IPAddressSetupWindowTitle = "IPAddressSetup_Window_Title";

        #endregion

        #region Captions

        /// <summary>
        /// CannotContinueTitle and CannotContinue below are separate keys, "CannotContinue_Title"
        /// and "Cannot_Continue", so a dialog's title and body are translated independently.
        /// Placing a key in one region rather than another has no effect on lookup.
        /// </summary>
        public static readonly string CannotContinueTitle = "CannotContinue_Title";
        public static readonly string LanguageSetupWindowTitle = "LanguageSetup_Window_Title";

        #endregion

        #region Simple Texts

        /// <summary>
        /// SetAwakeTime looks up the bare value "SetAwakeTime", which is a different key from
        /// "AmvSetAwakeTime_Window_Title" used for the window title above.
        /// </summary>
        public static readonly string SetDefault = "Set_Default";
        public static readonly string AddDevice = "Add_Device";
        public static readonly string Edit = "Edit";
        public static readonly string Rename = "Rename";
        public static readonly string Remove = "Remove";
        public static readonly string SetAwakeTime = "SetAwakeTime";

        #endregion

        #region Messagebox Captions

        /// <summary>
        /// Message box captions are looked up the same way as body texts; the caption and the
        /// message of one box are two separate Translate calls.
        /// </summary>
        public static readonly string CaptionConfirm = "Caption_Confirm";
        public static readonly string CaptionWarning = "Caption_Warning";
        public static readonly string CaptionWifiSetupRequired = "Caption_WifiSetupRequired";
        public static readonly string CannotContinue = "Cannot_Continue";

        #endregion

        #region Global

        /// <summary>
        /// TranslationKeys.Error is a key into the downloaded or default tables, whereas
        /// ResourceHelper.Error reads the compiled resource for the thread's UI culture, so the two
        /// texts can differ.
        /// </summary>
        public static readonly string Active = "Active";
        public static readonly string AlreadyRunning = "Already_Running";
        public static readonly string Error = "Error";
        public static readonly string Disable = "Disable";
        public static readonly string Enable = "Enable";
        public static readonly string Client = "Client";
        public static readonly string SetWifiNetwork = "Set_Wifi_Network";
        public static readonly string Channel = "Channel";
        public static readonly string LoadingInstruments = "Loading_Instruments";
        public static readonly string LookingForUpdates = "Looking_For_Updates";

        /// <summary>
        /// Both keys are translated inside LoadTranslationsFromApi while it builds its exception
        /// message. When that method is reached from LoadTranslationsFromFile, DefaultTranslations
        /// is already loaded, so the fallback table is available. Any exception raised there,
        /// including TranslationKeyNotFoundException, is caught by LoadTranslationsFromFile's
        /// catch-all.
        /// </summary>
        public static readonly string HttpTranslationsCallError = "HttpTranslationsCallError";
        public static readonly string TranslationKeyNotFound = "TranslationKeyNotFound";
        public static readonly string LoadingLanguages = "Loading_Languages";

        #endregion

        #region Instrumenthandler

        /// <summary>
        /// Vendor-specific status texts come in pairs, such as InstrumentAutomatchicXConnected and
        /// InstrumentAutomatchicXDisconnected, beside the generic InstrumentConnected and
        /// InstrumentDisconnected. Each text has its own entry in the tables.
        /// </summary>
        public static readonly string Instruments = "Instruments";
        public static readonly string InstrumentNoInstruments = "Instrument_NoInstruments";
        public static readonly string InstrumentAutomatchicVision = "Instrument_AutomatchicVision";
        public static readonly string InstrumentIsBusy = "Instrument_IsBusy";
        public static readonly string InstrumentManageError = "Instrument_ManageError";
        public static readonly string InstrumentNothingConnected = "Instrument_NothingConnected";
        public static readonly string InstrumentAutomatchicVisionConnected = "Instrument_AutomatchicVisionConnected";
        public static readonly string InstrumentAutomatchicVisionDisconnected = "Instrument_AutomatchicVisionDisconnected";
        public static readonly string InstrumentManagerNotConnected = "Instrument_ManagerNotConnected";
        public static readonly string InstrumentAlreadyInUse = "Instrument_AlreadyInUse";
        public static readonly string InstrumentConnected = "Instrument_Connected";
        public static readonly string InstrumentDisconnected = "Instrument_Disconnected";
        public static readonly string InstrumentAutomatchicX = "Instrument_AutomatchicX";
        public static readonly string InstrumentAutomatchicXConnected = "Instrument_AutomatchicXConnected";
        public static readonly string InstrumentAutomatchicXDisconnected = "Instrument_AutomatchicXDisconnected";

        #endregion

        #region Worklist

        /// <summary>
        /// These keys are independent of ResourceHelper.GetWorklistError and SetWorklistError,
        /// which come from compiled resources rather than the translation tables.
        /// </summary>
        public static readonly string WorklistGetError = "Worklist_GetError";
        public static readonly string WorklistSetError = "Worklist_SetError";
        public static readonly string WorklistInStore = "Worklist_InStore";
        public static readonly string WorklistSync = "Worklist_Sync";
        public static readonly string WorklistStorage = "Worklist_Storage";

        #endregion

        #region Connection

        /// <summary>
        /// Connection failure keys: each names a distinct message entry, so admin rights and a
        /// missing driver can be reported with different texts.
        /// </summary>
        public static readonly string ConnectionNoAdmin = "Connection_No_Admin";
        public static readonly string ConnectionNoDriver = "Connection_No_Driver";

        #endregion

        #region Messageboxes

        /// <summary>
        /// Message box body texts; each value is a full key such as "Messagebox_ClearCache", and it
        /// is not combined with any caption key.
        /// </summary>
        public static readonly string MessageboxExitManager = "Messagebox_ExitManager";
        public static readonly string MessageboxRestartManager = "Messagebox_RestartManager";
        public static readonly string MessageboxClearCache = "Messagebox_ClearCache";
        public static readonly string MessageboxWifiNoActiveInstrument = "Messagebox_WifiNoActiveInstrument";
        public static readonly string MessageboxWifiNoUsbConnection = "Messagebox_WifiNoUsbConnection";
        /// <summary>
        /// Setting TranslationManager.CurrentLocale alone does not replace CurrentTranslations;
        /// only InitializeTranslation or LoadTranslationsFromApi load a new table.
        /// </summary>
        public static readonly string MessageboxRestartAfterLanguage = "Messagebox_RestartAfterLanguage";
        public static readonly string MessageboxNoAdaptersFound = "Messagebox_NoAdaptersFound";
        public static readonly string MessageboxNoLanguagesFound = "Messagebox_NoLanguagesFound";
        #endregion

        #region Texts

        /// <summary>
        /// The Text_ keys hold explanatory and label texts for the setup windows whose titles are
        /// listed above; each window reads its own keys separately.
        /// </summary>
        public static readonly string TextValueText = "Text_Value_Text";
        public static readonly string TextComSetupExplanation = "Text_ComSetup_Explanation";
        public static readonly string TextSelectScaleBrand = "Text_SelectScaleBrand";
        public static readonly string TextSelectComPort = "Text_SelectComPort";
        public static readonly string TextUnconnected = "Text_Unconnected";
        public static readonly string TextUpdateRequired = "Text_UpdateRequired";
        public static readonly string TextIPAddressExplained = "Text_IPAddressExplained";
        public static readonly string TextIPAddressAdapter = "Text_IPAddressAdapter";
        public static readonly string TextIPAddressAdapterError = "Text_IPAddressAdapterError";
        public static readonly string TextEnableTcpConnections = "Text_EnableTcpConnections";
        public static readonly string TextNetworkExplanation = "Text_NetworkExplanation";
        public static readonly string TextSelectAdapter = "Text_SelectAdapter";
        public static readonly string TextPrintSetupExplanation = "Text_PrintSetupExplanation";
        public static readonly string TextPrintSelectPrinter = "Text_PrintSelectPrinter";
        public static readonly string TextPrintSelectFormat = "Text_PrintSelectFormat";
        public static readonly string TextMargins = "Text_Margins";
        public static readonly string TextMarginTop = "Text_MarginTop";
        public static readonly string TextMarginBottom = "Text_MarginBottom";
        public static readonly string TextMarginLeft = "Text_MarginLeft";
        public static readonly string TextMarginRight = "Text_MarginRight";
        public static readonly string TextRenameSetupExplanation = "Text_RenameSetupExplanation";
        public static readonly string TextRenameLabel = "Text_RenameLabel";
        public static readonly string TextUpdateExplanation = "Text_UpdateExplanation";
        public static readonly string TextLegalLanguage = "Text_LegalLanguage";
        public static readonly string TextNoneOfTheAbove = "Text_NoneOfTheAbove";
        public static readonly string TextWifiSetupRequired = "Text_WifiSetupRequired";
        public static readonly string TextWifiSetupSuccess = "Text_WifiSetupSuccess";
        public static readonly string TextLanguageExplanation = "Text_LanguageExplanation";
        public static readonly string TextSelectLanguage = "Text_SelectLanguage";
        public static readonly string TextUpToDate = "Text_UpToDate";
        public static readonly string TextRennedorVisionName = "Text_RennedorVisionName";
        public static readonly string TextRennedorVisionNameError = "Text_RennedorVisionNameError";
        public static readonly string TextRennedorVisionNameExplained = "Text_RennedorVisionNameExplained";

        /// <summary>
        /// These two keys cover the description and the options heading of the awake-time window;
        /// the choices themselves follow below.
        /// </summary>
        public static readonly string TextAmvAwakeDescription = "Text_AmvAwake_Description";
        public static readonly string TextAmvAwakeOptionsTitle = "Text_AmvAwake_Options_Title";

        /// <summary>
        /// The lookup uses the value, not the field name: Text1Minute searches for "Text_1Minutes",
        /// and Text2Minute searches for "Text_2Minutes".
        /// </summary>
        public static readonly string Text30Seconds = "Text_30Seconds";
        public static readonly string Text1Minute = "Text_1Minutes";
        public static readonly string Text2Minute = "Text_2Minutes";
        public static readonly string Text5Minute = "Text_5Minutes";
        public static readonly string Text10Minute = "Text_10Minutes";
             #endregion

        #region Notification

        /// <summary>
        /// NotificationLanguageRefresh looks up "Notification_Language_Refreshed"; the field name
        /// and the value differ, and only the value matters.
        /// </summary>
        public static readonly string NotificationFirmwareDisconnected = "Notification_Firmware_Disconnected";
        public static readonly string NotificationLanguageRefresh = "Notification_Language_Refreshed";

        #endregion

        #region Buttons

        /// <summary>
        /// Button label keys; a missing one throws TranslationKeyNotFoundException from Translate,
        /// not an empty label, so every button key needs an entry in at least the default table.
        /// </summary>
        public static readonly string ButtonClearCache = "Button_ClearCache";
        public static readonly string ButtonCancel = "Button_Cancel";
        public static readonly string ButtonSave = "Button_Save";
        public static readonly string ButtonPreformUpdate = "Button_PreformUpdate";
        public static readonly string ButtonOk = "Button_Ok";
        public static readonly string ButtonInstallUpdate = "Button_InstallUpdate";
        public static readonly string ButtonAccept = "Button_Accept";
        public static readonly string ButtonReject = "Button_Reject";
        public static readonly string ButtonRefresh = "Button_Refresh";
        public static readonly string ButtonPrintOrientationLabel = "Button_PrintOrientationLabel";

        #endregion

        #region Menu

        /// <summary>
        /// Menu keys follow the Menu_Section_Item pattern in their values, except
        /// MenuOptionsTelemetryEnable, which looks up "Menu_Options_TelemetryEnabled".
        /// </summary>
        public static readonly string MenuFile = "Menu_File";
        public static readonly string MenuFileRestart = "Menu_File_Restart";
        public static readonly string MenuFileExit = "Menu_File_Exit";
        public static readonly string MenuOptions = "Menu_Options";
        public static readonly string MenuOptionsLanguage = "Menu_Options_Language";
        public static readonly string MenuOptionsNetwork = "Menu_Options_Network";
        public static readonly string MenuOptionsComPort = "Menu_Options_ComPort";
        public static readonly string MenuOptionsRENNEDORSetup = "Menu_Options_RENNEDORSetup";
        public static readonly string MenuOptionsPrintSetup = "Menu_Options_PrintSetup";
        public static readonly string MenuOptionsInfoNotification = "Menu_Options_InfoNotification";
        public static readonly string MenuOptionsCheckUpdates = "Menu_Options_CheckUpdates";
        public static readonly string MenuOptionsAdvanced = "Menu_Options_Advanced";
        public static readonly string MenuOptionsLastMessages = "Menu_Options_LastMessages";
        public static readonly string MenuOptionsViewLog = "Menu_Options_ViewLog";
        public static readonly string MenuOptionsLogEnable = "Menu_Options_LogEnable";
        public static readonly string MenuOptionsWifiSetup = "Menu_Options_WifiSetup";
        public static readonly string MenuOptionsTelemetryEnable = "Menu_Options_TelemetryEnabled";

        #endregion
    }
}
