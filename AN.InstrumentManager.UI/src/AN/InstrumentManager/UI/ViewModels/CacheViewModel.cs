/*
 * Supplies translated text for the cache window's title and its Refresh and Clear Cache buttons.
 * Each getter translates on every read, so a PropertyChanged raised by
 * InvalidateTranslationsLabels picks up the current language.
 */
using AN.InstrumentManager.Common.Translations;

namespace AN.InstrumentManager.UI.ViewModels
{
    public class CacheViewModel : CommonViewModel
    {
        public string WindowTitle
        {
            get
            {
                return TranslationManager.Translate(TranslationKeys.CacheWindowTitle);
            }
        }

        public string ButtonRefresh
        {
            get
            {
                return TranslationManager.Translate(TranslationKeys.ButtonRefresh);
            }
        }

        public string ButtonClearCache
        {
            get
            {
                return TranslationManager.Translate(TranslationKeys.ButtonClearCache);
            }
        }
    }
}
