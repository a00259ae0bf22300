/*
 * Exposes UI strings as static properties, each fetched from TranslationManager.Translate with a
 * fixed key. Values are fetched on every read and not cached, so each read reflects whatever
 * Translate returns at that moment. USB, WiFi and Unconnected are fixed literals and are never
 * translated.
 */
namespace AN.InstrumentManager.Common.Translations
{
    public static class TranslationHelper
    {
        /// <summary>
        /// These are instrument type names; the Connected and Disconnected variants further down
        /// read their own keys rather than combining these.
        /// </summary>
        public static string AutomatchicXInstrument
        {
            get { return TranslationManager.Translate(TranslationKeys.InstrumentAutomatchicX); }
        }

        public static string AutomatchicVisionInstrument
        {
            get { return TranslationManager.Translate(TranslationKeys.InstrumentAutomatchicVision); }
        }

        /// <summary>
        /// Property names and key names differ in places, so check the key before renaming: Exit
        /// reads MenuFileExit.
        /// </summary>
        public static string Exit
        {
            get { return TranslationManager.Translate(TranslationKeys.MenuFileExit); }
        }

        public static string InstrumentIsBusy
        {
            get { return TranslationManager.Translate(TranslationKeys.InstrumentIsBusy); }
        }

        public static string InstrumentManagerError
        {
            get { return TranslationManager.Translate(TranslationKeys.InstrumentManageError); }
        }

        public static string NoInstrumentConnected
        {
            get { return TranslationManager.Translate(TranslationKeys.InstrumentNothingConnected); }
        }

        /// <summary>
        /// For the worklist texts the word order is swapped between property and key, so
        /// GetWorklistError reads WorklistGetError and SetWorklistError reads WorklistSetError.
        /// </summary>
        public static string GetWorklistError
        {
            get { return TranslationManager.Translate(TranslationKeys.WorklistGetError); }
        }

        public static string SetWorklistError
        {
            get { return TranslationManager.Translate(TranslationKeys.WorklistSetError); }
        }

        public static string WorklistInStore
        {
            get { return TranslationManager.Translate(TranslationKeys.WorklistInStore); }
        }

        public static string AutomatchicVisionInstrumentConnected
        {
            get { return TranslationManager.Translate(TranslationKeys.InstrumentAutomatchicVisionConnected); }
        }

        public static string AutomatchicVisionInstrumentDisconnected
        {
            get { return TranslationManager.Translate(TranslationKeys.InstrumentAutomatchicVisionDisconnected); }
        }

        public static string AutomatchicXInstrumentDisconnected
        {
            get { return TranslationManager.Translate(TranslationKeys.InstrumentAutomatchicXDisconnected); }
        }

        public static string AutomatchicXInstrumentConnected
        {
            get { return TranslationManager.Translate(TranslationKeys.InstrumentAutomatchicXConnected); }
        }

        /// <summary>
        /// Short generic words, each read under a key with the same name as the property.
        /// </summary>
        public static string Active
        {
            get { return TranslationManager.Translate(TranslationKeys.Active); }
        }

        public static string AlreadyRunning
        {
            get { return TranslationManager.Translate(TranslationKeys.AlreadyRunning); }
        }

        public static string Error
        {
            get { return TranslationManager.Translate(TranslationKeys.Error); }
        }

        /// <summary>
        /// SyncWorklist reads the WorklistSync key.
        /// </summary>
        public static string SyncWorklist
        {
            get { return TranslationManager.Translate(TranslationKeys.WorklistSync); }
        }

        public static string Disable
        {
            get { return TranslationManager.Translate(TranslationKeys.Disable); }
        }

        public static string Enable
        {
            get { return TranslationManager.Translate(TranslationKeys.Enable); }
        }

        /// <summary>
        /// Fixed literals that return the same text in every language and bypass
        /// TranslationManager.
        /// </summary>
        public static string USB
        {
            get { return "USB"; }
        }

        public static string WiFi
        {
            get { return "Wi-Fi"; }
        }

        public static string Unconnected
        {
            get { return "Unconnected"; }
        }

        /// <summary>
        /// NoInstruments reads InstrumentNoInstruments, which is separate from
        /// NoInstrumentConnected above, which reads InstrumentNothingConnected.
        /// </summary>
        public static string NoInstruments
        {
            get { return TranslationManager.Translate(TranslationKeys.InstrumentNoInstruments); }
        }

        public static string WorklistStorage
        {
            get { return TranslationManager.Translate(TranslationKeys.WorklistStorage); }
        }

        public static string Client
        {
            get { return TranslationManager.Translate(TranslationKeys.Client); }
        }

        public static string InstrumentManagerNotConnected
        {
            get { return TranslationManager.Translate(TranslationKeys.InstrumentManagerNotConnected); }
        }

      
        /// <summary>
        /// SetNetwork reads the SetWifiNetwork key.
        /// </summary>
        public static string SetNetwork
        {
            get { return TranslationManager.Translate(TranslationKeys.SetWifiNetwork); }
        }

        public static string InstrumentAlreadyInUse
        {
            get { return TranslationManager.Translate(TranslationKeys.InstrumentAlreadyInUse); }
        }

        /// <summary>
        /// Wi-Fi setup texts: the menu entry reads MenuOptionsWifiSetup, the message bodies read
        /// keys starting with Text, and the title reads CaptionWifiSetupRequired.
        /// </summary>
        public static string WifiSetup
        {
            get { return TranslationManager.Translate(TranslationKeys.MenuOptionsWifiSetup); }
        }

        public static string WifiSetupRequiredMsg
        {
            get { return TranslationManager.Translate(TranslationKeys.TextWifiSetupRequired); }
        }

        public static string WifiSetupRequiredTitle
        {
            get { return TranslationManager.Translate(TranslationKeys.CaptionWifiSetupRequired); }
        }

        public static string WifiSetupSucceeded
        {
            get { return TranslationManager.Translate(TranslationKeys.TextWifiSetupSuccess); }
        }

        /// <summary>
        /// NoneOfTheAbove reads TextNoneOfTheAbove.
        /// </summary>
        public static string NoneOfTheAbove
        {
            get { return TranslationManager.Translate(TranslationKeys.TextNoneOfTheAbove); }
        }

        /// <summary>
        /// Connection notices that name no instrument type, unlike the AutomatchicX and
        /// AutomatchicVision variants above.
        /// </summary>
        public static string InstrumentConnected
        {
            get { return TranslationManager.Translate(TranslationKeys.InstrumentConnected); }
        }

        public static string InstrumentDisconnected
        {
            get { return TranslationManager.Translate(TranslationKeys.InstrumentDisconnected); }
        }

        /// <summary>
        /// Action labels, each read under a key with the same name as the property.
        /// </summary>
        public static string Rename
        {
            get { return TranslationManager.Translate(TranslationKeys.Rename); }
        }

        public static string SetDefault
        {
            get { return TranslationManager.Translate(TranslationKeys.SetDefault); }
        }

        /// <summary>
        /// Channel reads the Channel key.
        /// </summary>
        public static string Channel
        {
            get {return TranslationManager.Translate(TranslationKeys.Channel); }
        }
    }
}
