/*
 * Serves four read-only labels to the serial-port window's bindings; they keep no stored text, so
 * after a language switch the inherited InvalidateTranslationsLabels notice is what makes a view
 * read them again.
 */
using AN.InstrumentManager.Common.Translations;

namespace AN.InstrumentManager.UI.ViewModels
{
    /// <summary>
    /// Translated texts for the serial-port window, covering scale brand and port choice; each read
    /// asks TranslationManager again.
    /// </summary>
    public class ComPortSetupViewModel : CommonViewModel
    {
        public string WindowTitle
        {
            get
            {
                return TranslationManager.Translate(TranslationKeys.ComPortWindowTitle);
            }
        }

        public string ComSetupExplanation
        {
            get
            {
                return TranslationManager.Translate(TranslationKeys.TextComSetupExplanation);
            }
        }

        /// <summary>
        /// The brand prompt and the port prompt use separate keys, so each can be translated on its
        /// own.
        /// </summary>
        public string SelectScaleBrand
        {
            get
            {
                return TranslationManager.Translate(TranslationKeys.TextSelectScaleBrand);
            }
        }

        public string SelectComPort
        {
            get
            {
                return TranslationManager.Translate(TranslationKeys.TextSelectComPort);
            }
        }
    }
}
