/*
 * Supplies localized label text for data binding; each read-only property passes its own
 * translation key to TranslationManager.Translate on every get, so nothing is cached here.
 */
using AN.InstrumentManager.Common.Translations;

namespace AN.InstrumentManager.UI.ViewModels
{
    public class IpAddressSetupViewModel : CommonViewModel
    {
        #region Labels

        /// <summary>
        /// Returns whatever TranslationManager gives for the key at the moment of reading.
        /// </summary>
        public string WindowTitle
        {
            get { return TranslationManager.Translate(TranslationKeys.IPAddressSetupWindowTitle); }
        }

        public string IPAddressExplainedindowTitle
        {
            get { return TranslationManager.Translate(TranslationKeys.TextIPAddressExplained); }
        }

        public string IPAddressAdapter
        {
            get { return TranslationManager.Translate(TranslationKeys.TextIPAddressAdapter); }
        }
        #endregion
    }
}
