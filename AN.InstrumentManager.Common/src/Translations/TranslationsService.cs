/*
 * Puts translation lookup behind ITranslationsService by passing each key straight to the static
 * TranslationManager.Translate.
 */
namespace AN.InstrumentManager.Common.Translations
{
    public interface ITranslationsService
    {
        string Translate(string key);
    }
    public class TranslationsService : ITranslationsService
    {
        public string Translate(string key)
        {
            return TranslationManager.Translate(key);
        }
    }
}
