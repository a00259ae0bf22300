/*
 * Supplies the Wi-Fi setup dialog's translated title and legal-text labels and lazily loads the
 * legal texts.
 */
using AN.InstrumentManager.Common.LegalText;
using AN.InstrumentManager.Common.Translations;


namespace AN.InstrumentManager.UI.ViewModels
{
    public class WifiSetupViewModel : CommonViewModel
    {
        #region Public Properties
        private LegalTexts _legalTexts;
        /// <summary>
        /// Deserializes on first read and caches the result; if DeSerialize returns null, the next
        /// read tries again.
        /// </summary>
        public LegalTexts LegalTexts => _legalTexts ?? (_legalTexts = LegalTexts.DeSerialize());
        public string SubTitle { get; set; }
        #endregion
        public string WindowTitle => TranslationManager.Translate(TranslationKeys.WifiSetupWindowTitle);

        public string LegalLanguage => TranslationManager.Translate(TranslationKeys.TextLegalLanguage);
        public string ButtonAccept => TranslationManager.Translate(TranslationKeys.ButtonAccept);
        public string ButtonReject => TranslationManager.Translate(TranslationKeys.ButtonReject);

    }
}
