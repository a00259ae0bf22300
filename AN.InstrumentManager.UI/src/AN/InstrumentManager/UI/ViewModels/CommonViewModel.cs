/*
 * Base view model that provides translated Save and Cancel labels, and a way to refresh every
 * bound label after the language changes.
 */
using System.Linq;
using System.Reflection;
using AN.InstrumentManager.Common.Translations;
using GalaSoft.MvvmLight;

namespace AN.InstrumentManager.UI.ViewModels
{
    public class CommonViewModel : ViewModelBase
    {
        public string ButtonSave
        {
            get { return TranslationManager.Translate(TranslationKeys.ButtonSave); }
        }

        public string ButtonCancel
        {
            get { return TranslationManager.Translate(TranslationKeys.ButtonCancel); }
        }

        public void InvalidateTranslationsLabels()
        {
            // Uses the runtime type, so the public properties of derived view models are included;
            // each raised name makes bindings re-run the getters, which translate on every read.
            var propertyNames = this.GetType().GetProperties().Select(p => p.Name);

            foreach (var name in propertyNames)
                RaisePropertyChanged(name);
        }
    }
}
